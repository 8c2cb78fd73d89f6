// Stand-in for the WPF platform part of Caliburn.Micro: finds and creates the view of a view model by name.
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    /// <summary>
    /// Finds a view model's view: its type name goes through the NameTransformer rules and the first
    /// candidate found in AssemblySource.Instance is the view.
    /// </summary>
    public static class ViewLocator
    {
        public static readonly NameTransformer NameTransformer;

        /// <summary>
        /// The view type for a model type (model type, display location, context); null when there is none.
        /// </summary>
        public static Func<Type, DependencyObject, object, Type> LocateTypeForModelType;

        /// <summary>
        /// A new view for a model type (model type, display location, context).
        /// </summary>
        public static Func<Type, DependencyObject, object, UIElement> LocateForModelType;

        /// <summary>
        /// The view for a model (model, display location, context): the view it already has when that
        /// can be shown again, otherwise a new one.
        /// </summary>
        public static Func<object, DependencyObject, object, UIElement> LocateForModel;

        static ViewLocator()
        {
            NameTransformer = new NameTransformer();

            // Foo.ViewModels.Bar.BazViewModel -> Foo.Views.Bar.BazView
            NameTransformer.AddRule(
                @"^(?<nsbefore>([A-Za-z_]\w*\.)*)ViewModels\.(?<nsafter>([A-Za-z_]\w*\.)*)(?<basename>[A-Za-z_]\w*)ViewModel$",
                @"${nsbefore}Views.${nsafter}${basename}View");

            // Foo.BazViewModel -> Foo.BazView
            NameTransformer.AddRule(
                @"^(?<ns>([A-Za-z_]\w*\.)*)(?<basename>[A-Za-z_]\w*)ViewModel$",
                @"${ns}${basename}View");

            LocateTypeForModelType = FindViewType;
            LocateForModelType = CreateView;
            LocateForModel = FindOrCreateView;
        }

        /// <summary>
        /// Maps view models of a namespace to views of another: "*" in the source stands for any number of
        /// namespace parts (those of a trailing "*" are dropped), and FooViewModel becomes Foo + viewSuffix.
        /// </summary>
        public static void AddNamespaceMapping(string sourceNamespace, string targetNamespace, string viewSuffix = "View")
        {
            var pattern = new StringBuilder("^");

            foreach (var part in (sourceNamespace ?? string.Empty).Split('.'))
            {
                if (part.Length == 0)
                {
                    continue;
                }

                pattern.Append(part == "*" ? @"([A-Za-z_]\w*\.)*" : Regex.Escape(part) + @"\.");
            }

            pattern.Append(@"(?<basename>[A-Za-z_]\w*)ViewModel$");

            var target = string.IsNullOrEmpty(targetNamespace) ? string.Empty : targetNamespace + ".";

            NameTransformer.AddRule(pattern.ToString(), target + "${basename}" + viewSuffix);
        }

        private static Type FindViewType(Type modelType, DependencyObject displayLocation, object context)
        {
            for (var type = modelType; type != null && type != typeof(object); type = type.BaseType)
            {
                var viewType = AssemblySource.FindTypeByNames(NameTransformer.Transform(type.FullName));

                if (viewType != null && typeof(UIElement).IsAssignableFrom(viewType) && !viewType.IsAbstract)
                {
                    return viewType;
                }
            }

            return null;
        }

        private static UIElement CreateView(Type modelType, DependencyObject displayLocation, object context)
        {
            var viewType = LocateTypeForModelType(modelType, displayLocation, context);

            if (viewType == null)
            {
                return new TextBlock { Text = "Cannot find view for " + modelType + "." };
            }

            return (UIElement)Activator.CreateInstance(viewType);
        }

        private static UIElement FindOrCreateView(object model, DependencyObject displayLocation, object context)
        {
            if (model == null)
            {
                return null;
            }

            // A view the model already has is shown again, unless it is a window (a closed window
            // cannot be shown again) or it still sits somewhere else.
            if (model is IViewAware viewAware && viewAware.GetView(context) is UIElement view && !(view is Window))
            {
                var parent = (view as FrameworkElement)?.Parent;
                if (parent == null || parent == displayLocation)
                {
                    return view;
                }
            }

            return LocateForModelType(model.GetType(), displayLocation, context);
        }
    }
}
