/*
 * Keeps track of the selected designer item by finding the gizmo in the inherited overlay host
 * whose "Object" proxy holds that item, then showing that gizmo's "Manipulator" service as an
 * overlay. Selecting first calls Clear, records the item with its manipulator in _selectedItems,
 * and links the manipulator to the gizmo through SelectionServices. It then asks the
 * ISelectionBehaviour services on the gizmo and on the item to agree, adds the manipulator to a 3D
 * or 2D overlay, and raises ItemSelected with the item. Deselecting reverses these steps and
 * raises ItemSelected with null.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;
using AttachedServicesLib;
using Designer3DLib.Services;

namespace Designer3DLib.CustomServices
{

    public class GizmoProviderSelectionBehaviour : DependencyObject, ISelectionBehaviour
    {
        /// <summary>
        /// Maps each selected item, as passed to SelectItem, to the manipulator shown for it;
        /// deselection looks the manipulator up here to remove it.
        /// </summary>
        readonly Dictionary<object, DependencyObject> _selectedItems = new Dictionary<object, DependencyObject>();
        public bool SelectItem(object itemSelected, bool select)
        {
            // A null item means "select nothing": every recorded item is deselected and the call
            // reports success.
            if (itemSelected == null)
            {
                Clear();
                return true;
            }
            IGizmo itemSelectedGizmo = null;
            // The foreach below needs a non-null host here; its gizmos are searched for the one
            // that represents the item.
            IOverlayHost host = (IOverlayHost)OverlayServices.GetOverlayInherited(this);
            foreach (IGizmo gizmo in host)
            {
                // The gizmo whose "Object" proxy points to the item stands for it; without one
                // the selection fails.
                IPropertyProxy proxy = AttachedServices.GetServiceByKey<IPropertyProxy>("Object", gizmo);
                if (proxy != null && proxy.Value == itemSelected)
                {
                    itemSelectedGizmo = gizmo;
                    break;
                }
            }
            // An item with no representing gizmo can be neither selected nor deselected, so both
            // paths return false.
            if (itemSelectedGizmo == null)
                return false;
            if (select)
            {
                bool result = false;
                // Earlier selections are dropped first, so the new item replaces them rather than
                // joining them.
                Clear();
                // Without a "Manipulator" service on the gizmo nothing is recorded or shown, and
                // result stays false.
                IGizmo manipulator = AttachedServices.GetServiceByKey<IGizmo>("Manipulator", itemSelectedGizmo);
                if (manipulator != null)
                {
                    _selectedItems.Add(itemSelected, (DependencyObject)manipulator);
                    SelectionServices.SetSelectedItem((DependencyObject)manipulator, itemSelectedGizmo);
                    result = true;
                    // result starts as true so it stays true unless a called behaviour returns
                    // false; the item itself is only asked to select the gizmo once the gizmo has
                    // accepted the item.
                    AttachedServices.CallService<ISelectionBehaviour>(itemSelectedGizmo, selectionBehaviour => result = selectionBehaviour.SelectItem(itemSelected, true));
                    if (result)
                        AttachedServices.CallService<ISelectionBehaviour>(itemSelected, selectionBehaviour => result = selectionBehaviour.SelectItem(itemSelectedGizmo, true));
                    if (result)
                    {
                        // A 3D manipulator goes to the "Manipulators3D" overlay and follows the
                        // gizmo's Visual3D through Overlay3DOn3DStrategy (the cast requires the
                        // gizmo to be a Visual3D); any other manipulator goes to "Gizmos2D" with
                        // no strategy.
                        IGizmo3D gizmo3D = manipulator as IGizmo3D;
                        if (gizmo3D != null)
                        {
                            IOverlayHost overlayHost = (IOverlayHost)host.Designer.GetOverlay("Manipulators3D", true);
                            overlayHost.AddGizmo(manipulator, new Overlay3DOn3DStrategy((Visual3D) itemSelectedGizmo));
                        }
                        else
                        {
                            IOverlayHost overlayHost = (IOverlayHost)host.Designer.GetOverlay("Gizmos2D", true);
                            overlayHost.AddGizmo(manipulator);
                        }

                        if (SelectionCommands.ItemSelected.CanExecute(itemSelected, host.Designer))
                        {
                            SelectionCommands.ItemSelected.Execute(itemSelected, host.Designer);
                        }
                    }
                }
                return result;
            }
            else
            {
                // Items that were never recorded cannot be deselected.
                if (_selectedItems.ContainsKey(itemSelected) == false)
                    return false;
                bool result = true;
                // The gizmo's own behaviour may refuse; on false the manipulator stays shown and
                // recorded.
                ISelectionBehaviour behaviour = AttachedServices.GetService<ISelectionBehaviour>(itemSelectedGizmo);
                if (behaviour != null)
                    result = behaviour.SelectItem(itemSelected, false);
                if (result)
                {
                    var gizmo = (IGizmo) _selectedItems[itemSelected];
                    // The host is looked up again from the manipulator; when it is null, removal
                    // from an overlay and the ItemSelected notification are skipped, but the
                    // record is still dropped.
                    host = OverlayServices.GetHost(gizmo);
                    if (host != null)
                        host.RemoveGizmo(gizmo);
                    _selectedItems.Remove(itemSelected);
                    ((DependencyObject)gizmo).ClearValue(SelectionServices.SelectedItemProperty);

                    if (host != null)
                        if (SelectionCommands.ItemSelected.CanExecute(null, host.Designer))
                        {
                            SelectionCommands.ItemSelected.Execute(null, host.Designer);
                        }
                }

                return result;
            }
        }

        public void Clear()
        {
            // The keys are copied first because each SelectItem(…, false) removes its entry, and
            // changing a Dictionary while enumerating its Keys throws.
            object[] items = new object[_selectedItems.Count];
            _selectedItems.Keys.CopyTo(items, 0);
            for (int i = items.Length - 1; i >= 0; --i)
            {
                SelectItem(items[i], false);
            }
        }
    }
}
