/*
 * XAML markup extension that looks up a key in Designer3D.GlobalResources and returns the stored
 * object.
 */
using System;
using System.Linq;
using System.Windows.Markup;
using AttachedServicesLib;

namespace Designer3DLib
{
    public class DesignerGlobalResourceExtension : MarkupExtension
    {
        public DesignerGlobalResourceExtension() { }
     
        public DesignerGlobalResourceExtension(object resourceKey)
        { 
            ResourceKey = resourceKey;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // A null key yields null. A key missing from GlobalResources throws an
            // InvalidOperationException when the XAML is loaded.
            if (ResourceKey != null)
            {
                if (!Designer3D.GlobalResources.Contains(ResourceKey))
                    throw new InvalidOperationException($"No DesignerGlobalResource Resource {{{ResourceKey}}} found.");

                return Designer3D.GlobalResources[ResourceKey];
            }

            return null;
        }

        /// <summary>
        /// The key can only be set through the constructor.
        /// </summary>
        public object ResourceKey { get; private set; }
    }
}
