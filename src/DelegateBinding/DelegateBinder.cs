/*
 * Fills static delegate fields by reflection. Given a type's row number, it resolves the delegate
 * type. For each public field of that type, it resolves a method from an offset of the field's own
 * metadata token and stores a delegate of that type bound to it.
 */
using System;

namespace DelegateBinding
{
    internal class DelegateBinder
    {
        internal static System.Reflection.Module module;

        static DelegateBinder()
        {
            module = typeof(DelegateBinder).Assembly.ManifestModule;
        }

        internal static void BindDelegates(int typeToken)
        {
            Type t = module.ResolveType(33554432 + typeToken);

            foreach (var field in t.GetFields())
            {
                System.Reflection.MethodInfo mi = (System.Reflection.MethodInfo)module.ResolveMethod(field.MetadataToken + 100663296);
                field.SetValue(null, Delegate.CreateDelegate(t, mi));
            }
        }
        internal delegate void ObjectHandler(object o);
    }
}
