using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Caliburn.Micro;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.ViewModels;

namespace JalleRio.Windows.Desktop.Views
{
    /// <summary>
    /// The view of a presentation's card. It tells the card when the pointer is over it, opens the
    /// presentation in the editor on a double click, and merges
    /// the application's card styles (its ResourceDictionary named *LorvinoCardStyles) into the
    /// application's resources the first time a card shows.
    /// </summary>
    public partial class LorvinoCardView : UserControl
    {
        private const string PopoverButtonResourceKey = "LorvinoCardPopoverButton";

        public LorvinoCardView()
        {
            MergeApplicationCardStyles();
            InitializeComponent();
            MouseEnter += (sender, e) => SetMouseOver(true);
            MouseLeave += (sender, e) => SetMouseOver(false);
            MouseDoubleClick += (sender, e) => OpenLorvinoCard();
        }

        private void OpenLorvinoCard()
        {
            var lorvinoCard = DataContext as LorvinoCardViewModel;
            if (lorvinoCard != null)
            {
                IoC.Get<ILorvinoOpener>().OpenLorvinoCard(lorvinoCard);
            }
        }

        private void SetMouseOver(bool isMouseOver)
        {
            var lorvinoCard = DataContext as LorvinoCardViewModel;
            if (lorvinoCard != null)
            {
                lorvinoCard.IsMouseOver = isMouseOver;
            }
        }

        private static void MergeApplicationCardStyles()
        {
            var application = Application.Current;
            if (application == null || application.TryFindResource(PopoverButtonResourceKey) != null)
            {
                return;
            }

            var cardStylesType = application.GetType().Assembly.GetTypes()
                .FirstOrDefault(type => typeof(ResourceDictionary).IsAssignableFrom(type)
                                        && !type.IsAbstract
                                        && type.Name.EndsWith("LorvinoCardStyles", StringComparison.Ordinal)
                                        && type.GetConstructor(Type.EmptyTypes) != null);
            if (cardStylesType != null)
            {
                // A dictionary of its own class loads its markup only when its InitializeComponent runs.
                var cardStyles = (ResourceDictionary)Activator.CreateInstance(cardStylesType);
                (cardStyles as IComponentConnector)?.InitializeComponent();
                application.Resources.MergedDictionaries.Add(cardStyles);
            }
        }
    }
}
