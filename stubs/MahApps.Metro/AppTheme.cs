// Stand-in for MahApps.Metro (the Metro style library for WPF): plain controls and a theme manager, no styling of its own.
using System;
using System.Windows;

namespace MahApps.Metro
{
    /// <summary>
    /// A named application theme (light or dark base colours): the resource dictionary at an address.
    /// </summary>
    public class AppTheme
    {
        private ResourceDictionary resources;

        public AppTheme(string name, Uri resourceAddress)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (resourceAddress == null)
            {
                throw new ArgumentNullException("resourceAddress");
            }

            this.Name = name;
            this.ResourceAddress = resourceAddress;
        }

        public string Name { get; private set; }

        internal Uri ResourceAddress { get; private set; }

        /// <summary>
        /// The theme's dictionary, loaded from its address on first use and the same instance after that.
        /// </summary>
        public ResourceDictionary Resources
        {
            get
            {
                if (this.resources == null)
                {
                    this.resources = new ResourceDictionary { Source = this.ResourceAddress };
                }

                return this.resources;
            }
        }

        /// <summary>
        /// Whether the dictionary is this theme's: the instance it loaded, or one loaded from its address.
        /// </summary>
        internal bool IsSourceOf(ResourceDictionary dictionary)
        {
            return ReferenceEquals(dictionary, this.resources) || (dictionary.Source != null && dictionary.Source == this.ResourceAddress);
        }
    }
}
