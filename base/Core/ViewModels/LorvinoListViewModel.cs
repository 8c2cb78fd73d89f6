/*
 * Keeps every card in a master list guarded by cardsLock and rebuilds the shown collection from it
 * in RefreshShownCards after each load, insert, removal, filter change or search change. Cards are
 * created by the object factory and disposed outside the lock; the list is changed under the lock,
 * and the refresh runs last. Lookups by Lid search the master list, so hidden cards are found too.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Caliburn.Micro;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// Keeps one card per presentation, newest change first, and shows those that the current
    /// filter lets through and whose title or description holds every word of the search text;
    /// finds the card of a presentation by its Lid.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class LorvinoListViewModel : PropertyChangedBase, ILorvinoListViewModel, ILorvinoStatusViewModelGetter<ILorvinoCardViewModel, Lid>
    {
        private readonly IObjectFactory objectFactory;
        private readonly ILorvinoFilterProvider lorvinoFilterProvider;
        private readonly ISearchTextProvider searchTextProvider;
        private readonly IPreferencesDataStorage preferencesDataStorage;
        private readonly I18n i18n;
        /// <summary>
        /// Guards lorvinoCards only; LorvinoThumbnailItems and the message text are updated outside
        /// it.
        /// </summary>
        private readonly object cardsLock = new object();
        /// <summary>
        /// Newest first after a load, but inserted cards go to the front whatever their change
        /// time; every card removed from here by a load or a removal is disposed.
        /// </summary>
        private readonly List<ILorvinoCardViewModel> lorvinoCards = new List<ILorvinoCardViewModel>();
        /// <summary>
        /// Null until the first refresh.
        /// </summary>
        private string noResultInAppMessageText;

        public LorvinoListViewModel(IObjectFactory objectFactory,
                                    ILorvinoFilterProvider lorvinoFilterProvider,
                                    ISearchTextProvider searchTextProvider,
                                    IPreferencesDataStorage preferencesDataStorage,
                                    I18n i18n)
        {
            this.objectFactory = objectFactory;
            this.lorvinoFilterProvider = lorvinoFilterProvider;
            this.searchTextProvider = searchTextProvider;
            this.preferencesDataStorage = preferencesDataStorage;
            this.i18n = i18n;
            LorvinoThumbnailItems = new BindableCollection<ILorvinoCardViewModel>();

            this.lorvinoFilterProvider.CurrentFilterChanged.Subscribe(_ => RefreshShownCards());
            this.searchTextProvider.SearchTextChanged.Subscribe(_ => RefreshShownCards());
        }

        /// <summary>
        /// The cards shown.
        /// </summary>
        public BindableCollection<ILorvinoCardViewModel> LorvinoThumbnailItems { get; }

        /// <summary>
        /// Says why no card is shown; empty while some are.
        /// </summary>
        public string NoResultInAppMessageText
        {
            get { return this.noResultInAppMessageText; }
            private set { Set(ref this.noResultInAppMessageText, value); }
        }

        public void LoadLorvinoDescriptors(IEnumerable<LorvinoDescriptor> lorvinoDescriptors)
        {
            // A null input counts as empty, which clears the list; cards are made before the lock
            // is taken, and descriptors changed at times t1 < t2 < t3 come out as t3, t2, t1.
            var newCards = (lorvinoDescriptors ?? Enumerable.Empty<LorvinoDescriptor>())
                .OrderByDescending(lorvinoDescriptor => lorvinoDescriptor.LastModifiedAtUtc)
                .Select(lorvinoDescriptor => this.objectFactory.CreateLorvinoCard(lorvinoDescriptor))
                .ToList();

            List<ILorvinoCardViewModel> oldCards;
            lock (this.cardsLock)
            {
                // A copy is taken so the old cards can be disposed after the lock is released.
                oldCards = this.lorvinoCards.ToList();
                this.lorvinoCards.Clear();
                this.lorvinoCards.AddRange(newCards);
            }

            foreach (var oldCard in oldCards)
            {
                (oldCard as IDisposable)?.Dispose();
            }

            RefreshShownCards();
        }

        public ILorvinoCardViewModel InsertLorvinoDescriptorToBeginning(LorvinoDescriptor lorvinoDescriptor)
        {
            ILorvinoCardViewModel lorvinoCard;
            lock (this.cardsLock)
            {
                // A card for the same presentation (the same object or the same Lid) is moved to
                // the front instead of being duplicated, and the existing instance keeps its
                // state.
                lorvinoCard = FindCard(lorvinoDescriptor);
                if (lorvinoCard != null)
                {
                    this.lorvinoCards.Remove(lorvinoCard);
                }
            }

            lorvinoCard = lorvinoCard ?? this.objectFactory.CreateLorvinoCard(lorvinoDescriptor);
            lock (this.cardsLock)
            {
                // Inserting at index 0 ignores the change time, so the newest-first order holds
                // again only after the next load.
                this.lorvinoCards.Insert(0, lorvinoCard);
            }

            RefreshShownCards();
            return lorvinoCard;
        }

        public void RemoveLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor)
        {
            // A null descriptor, or one with no card, changes nothing and causes no refresh.
            if (lorvinoDescriptor == null)
            {
                return;
            }

            ILorvinoCardViewModel lorvinoCard;
            lock (this.cardsLock)
            {
                lorvinoCard = FindCard(lorvinoDescriptor);
                if (lorvinoCard == null)
                {
                    return;
                }

                // The card is disposed only after the lock is released.
                this.lorvinoCards.Remove(lorvinoCard);
            }

            (lorvinoCard as IDisposable)?.Dispose();
            RefreshShownCards();
        }

        /// <summary>
        /// Matches by Lid alone and returns null when no card has it.
        /// </summary>
        public ILorvinoCardViewModel GetViewModel(Lid key)
        {
            lock (this.cardsLock)
            {
                return this.lorvinoCards.FirstOrDefault(card => card.LorvinoDescriptor.Lid == key);
            }
        }

        /// <summary>
        /// Callers must hold cardsLock; the first card whose descriptor is the same object or has
        /// the same Lid wins.
        /// </summary>
        private ILorvinoCardViewModel FindCard(LorvinoDescriptor lorvinoDescriptor)
        {
            return this.lorvinoCards.FirstOrDefault(card => ReferenceEquals(card.LorvinoDescriptor, lorvinoDescriptor) || card.LorvinoDescriptor.Lid == lorvinoDescriptor.Lid);
        }

        private void RefreshShownCards()
        {
            // A null filter hides every card, so an empty search then shows the no-presentations
            // message.
            var filter = this.lorvinoFilterProvider.CurrentFilter;
            // Null when no account is stored; it is handed to the filter as is.
            var userId = this.preferencesDataStorage.UserAccount?.UserId;
            var searchText = this.searchTextProvider.SearchText ?? string.Empty;
            // A null separator splits on whitespace and empty entries are dropped, so "  slide
            // deck " gives "slide" and "deck", and blank text gives no words, which All accepts,
            // leaving only the filter.
            var searchWords = searchText.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);

            List<ILorvinoCardViewModel> shownCards;
            lock (this.cardsLock)
            {
                // Each word is matched on its own, so "slide deck" shows a card titled "Deck of
                // slides".
                shownCards = this.lorvinoCards
                    .Where(card => filter != null && filter.Matches(card.LorvinoDescriptor, userId))
                    .Where(card => searchWords.All(word => ContainsWord(card.LorvinoDescriptor, word)))
                    .ToList();
            }

            // The shown collection is cleared and refilled whole rather than diffed.
            LorvinoThumbnailItems.Clear();
            LorvinoThumbnailItems.AddRange(shownCards);

            if (shownCards.Count > 0)
            {
                NoResultInAppMessageText = string.Empty;
            }
            else
            {
                // The search message gets the trimmed text, so "  q3 " is shown as "q3".
                NoResultInAppMessageText = searchWords.Length > 0 ? this.i18n.NoSearchResult(searchText.Trim()) : this.i18n.NoLorvinoInList;
            }
        }

        /// <summary>
        /// A substring match that ignores case under the current culture, with a null title or
        /// description read as empty, so "ann" matches "Annual".
        /// </summary>
        private static bool ContainsWord(LorvinoDescriptor lorvinoDescriptor, string word)
        {
            return (lorvinoDescriptor.Title ?? string.Empty).IndexOf(word, StringComparison.CurrentCultureIgnoreCase) >= 0
                || (lorvinoDescriptor.Description ?? string.Empty).IndexOf(word, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
    }
}
