/*
 * Fills each public field of one type, given by its row number in the TypeDef table (0x02000000),
 * with a delegate to a method found from that field's own metadata token.
 */
using System;
using System.Reflection;

namespace MethodBinding
{
	internal class DelegateBinder
	{
		internal static void BindDelegates(int typemdt)
		{
			Type type = DelegateBinder.module.ResolveType(33554432 + typemdt);
			FieldInfo[] fields = type.GetFields();
			foreach (FieldInfo fieldInfo in fields)
			{
				MethodInfo methodInfo = (MethodInfo)DelegateBinder.module.ResolveMethod(fieldInfo.MetadataToken + 100663296);
				fieldInfo.SetValue(null, Delegate.CreateDelegate(fieldInfo.FieldType, methodInfo));
			}
		}

		internal static Module module = typeof(DelegateBinder).Assembly.ManifestModule;

		internal delegate void ObjectHandler(object o);
	}
}
