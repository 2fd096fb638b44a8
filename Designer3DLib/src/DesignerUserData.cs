/*
 * A string-keyed dictionary of arbitrary values, stored per object through Designer3D's UserData
 * attached property. The static GetValue and SetValue read or write a single entry, and SetValue
 * creates and attaches the dictionary on the first write.
 */
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Collections.Generic;
using System.Windows;

namespace Designer3DLib
{
    public class DesignerUserData : Dictionary<string, object>
    {
        #region Static methods
        /// <summary>
        /// Returns null in three cases that cannot be told apart: the object has no dictionary, the
        /// key is missing, or the stored value is null.
        /// </summary>
        public static object GetValue(DependencyObject obj, string key)
        {
            DesignerUserData userData = Designer3D.GetUserData(obj);
            if (userData != null)
            {
                object localValue;
                if (userData.TryGetValue<object>(key, out localValue))
                    return localValue;
                return null;
            }
            return null;
        }

        public static void SetValue(DependencyObject obj, string key, object value)
        {
            DesignerUserData userData = Designer3D.GetUserData(obj);
            // A new dictionary is filled with the entry before it is attached to the object.
            if (userData == null)
            {
                userData = new DesignerUserData();
                userData[key] = value;
                Designer3D.SetUserData(obj, userData);
            }
            else
                userData[key] = value;
        }
        #endregion

        /// <summary>
        /// Casts the stored value to T, so a value of another type makes the cast throw instead of
        /// returning false.
        /// </summary>
        public bool TryGetValue<T>(string key, out T value)
        {
            object localValue;
            if (TryGetValue(key, out localValue))
            {
                value = (T)localValue;
                return true;
            }
            value = default(T);
            return false;
        }
    }
}
