/*
 * Reads and writes the editor/runtime clipboard through reflection on GUIUtility's non-public
 * static systemCopyBuffer property.
 */
using System;
using System.Reflection;
using UnityEngine;

public class ClipboardHelper
{
    private static PropertyInfo m_systemCopyBufferProperty = null;

    private static PropertyInfo GetSystemCopyBufferProperty()
    {
        // The property is looked up once and cached in the static field.
        if (m_systemCopyBufferProperty == null)
        {
            Type t = typeof(GUIUtility);

            m_systemCopyBufferProperty = t.GetProperty("systemCopyBuffer", BindingFlags.Static | BindingFlags.NonPublic);

            if (m_systemCopyBufferProperty == null)
            {
                // Fails loudly at first use instead of returning null, so both accessors below
                // throw when the property cannot be found.
                throw new Exception("Can't access internal member 'GUIUtility.systemCopyBuffer' it may have been removed / renamed");
            }
        }

        return m_systemCopyBufferProperty;
    }

    public static string clipBoard
    {
        get
        {
            PropertyInfo copyBufferPropertyInfo = GetSystemCopyBufferProperty();

            // Static property, so the target object is null.
            return (string)copyBufferPropertyInfo.GetValue(null, null);
        }
        set
        {
            PropertyInfo copyBufferPropertyInfo = GetSystemCopyBufferProperty();

            copyBufferPropertyInfo.SetValue(null, value, null);
        }
    }
}
