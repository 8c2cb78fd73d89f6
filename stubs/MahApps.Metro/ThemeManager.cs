// Stand-in for MahApps.Metro (the Metro style library for WPF): plain controls and a theme manager, no styling of its own.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace MahApps.Metro
{
    /// <summary>
    /// Knows the accents and application themes by name and puts them into an application's resources.
    /// </summary>
    public static class ThemeManager
    {
        private const string BaseLightThemeName = "BaseLight";

        private static readonly object SyncRoot = new object();
        private static readonly List<Accent> Accents = new List<Accent>();
        private static readonly List<AppTheme> AppThemes = new List<AppTheme>
        {
            new AppTheme(BaseLightThemeName, new Uri("pack://application:,,,/MahApps.Metro;component/Styles/Accents/BaseLight.xaml"))
        };

        /// <summary>
        /// Registers an accent under a name; returns false when an accent of that name is already known.
        /// </summary>
        public static bool AddAccent(string name, Uri resourceAddress)
        {
            lock (SyncRoot)
            {
                if (FindAccent(name) != null)
                {
                    return false;
                }

                Accents.Add(new Accent(name, resourceAddress));
                return true;
            }
        }

        /// <summary>
        /// The accent of that name (case ignored), or null.
        /// </summary>
        public static Accent GetAccent(string accentName)
        {
            lock (SyncRoot)
            {
                return FindAccent(accentName);
            }
        }

        /// <summary>
        /// The application theme of that name (case ignored), or null.
        /// </summary>
        public static AppTheme GetAppTheme(string appThemeName)
        {
            lock (SyncRoot)
            {
                return AppThemes.Find(theme => string.Equals(theme.Name, appThemeName, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// Puts the accent's and the theme's dictionaries into the application's merged dictionaries,
        /// in the place of the accent and theme dictionaries it had before (appended when it had none).
        /// </summary>
        public static void ChangeAppStyle(Application app, Accent newAccent, AppTheme newTheme)
        {
            Collection<ResourceDictionary> merged = app.Resources.MergedDictionaries;

            List<Accent> accents;
            List<AppTheme> appThemes;
            lock (SyncRoot)
            {
                accents = new List<Accent>(Accents);
                appThemes = new List<AppTheme>(AppThemes);
            }

            ReplaceOrAdd(merged, newAccent.Resources, dictionary => accents.Exists(accent => accent.IsSourceOf(dictionary)));
            ReplaceOrAdd(merged, newTheme.Resources, dictionary => appThemes.Exists(theme => theme.IsSourceOf(dictionary)));
        }

        private static Accent FindAccent(string name)
        {
            return Accents.Find(accent => string.Equals(accent.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private static void ReplaceOrAdd(Collection<ResourceDictionary> merged, ResourceDictionary newDictionary, Predicate<ResourceDictionary> isOld)
        {
            int index = -1;
            for (int i = merged.Count - 1; i >= 0; i--)
            {
                if (isOld(merged[i]))
                {
                    merged.RemoveAt(i);
                    index = i;
                }
            }

            if (index < 0)
            {
                merged.Add(newDictionary);
            }
            else
            {
                merged.Insert(index, newDictionary);
            }
        }
    }
}
