// Stand-in for Xilium.CefGlue (the Chromium Embedded Framework binding): no rendering, plain managed objects.
using System.Collections.Generic;

namespace Xilium.CefGlue
{
    /// <summary>
    /// The body of a request, as the elements it is made of.
    /// </summary>
    public class CefPostData
    {
        private readonly List<CefPostDataElement> elements = new List<CefPostDataElement>();

        public int Count
        {
            get { return this.elements.Count; }
        }

        public static CefPostData Create()
        {
            return new CefPostData();
        }

        /// <summary>
        /// The elements in the order they were added.
        /// </summary>
        public CefPostDataElement[] GetElements()
        {
            return this.elements.ToArray();
        }

        public bool Add(CefPostDataElement element)
        {
            if (element == null || this.elements.Contains(element))
            {
                return false;
            }

            this.elements.Add(element);
            return true;
        }
    }
}
