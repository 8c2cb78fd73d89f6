// Stand-in for MahApps.Metro (the Metro style library for WPF): plain controls and a theme manager, no styling of its own.
using System;
using System.Windows;

namespace MahApps.Metro
{
    /// <summary>
    /// A named accent: the resource dictionary of accent colours and brushes at an address.
    /// </summary>
    public class Accent
    {
        private ResourceDictionary resources;

        public Accent(string name, Uri resourceAddress)
        {
            this.Name = name;
            this.ResourceAddress = resourceAddress;
        }

        public string Name { get; private set; }

        internal Uri ResourceAddress { get; private set; }

        /// <summary>
        /// The accent's dictionary, loaded from its address on first use and the same instance after that.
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
        /// Whether the dictionary is this accent's: the instance it loaded, or one loaded from its address.
        /// </summary>
        internal bool IsSourceOf(ResourceDictionary dictionary)
        {
            return ReferenceEquals(dictionary, this.resources) || (dictionary.Source != null && dictionary.Source == this.ResourceAddress);
        }
    }
}
