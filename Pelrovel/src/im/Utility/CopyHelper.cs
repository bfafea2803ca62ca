/*
 * Provides a reflection-based Copy extension on object that builds a new instance and fills it
 * member by member. Value types come back as the same boxed value. Reference types need a public
 * parameterless constructor; their public fields and their public settable, non-indexed properties
 * are copied, recursing into values that are not ICloneable.
 */
using System;
using System.Reflection;

namespace Pelrovel.im.Utility
{
    public static class CopyHelper
    {   //深拷贝
        public static object Copy(this object obj)
        {
            object objCopy;
            Type objtype = obj.GetType();
            //1.是值类型，直接返回obj
            if (objtype.IsValueType)
            {
                objCopy = obj;
            }
            else
            {
                //2.不是值类型，创建引用类型的一个实例
                objCopy = Activator.CreateInstance(objtype);

                //3.复制所有Fields和Property
                MemberInfo[] allMembers = obj.GetType().GetMembers();

                // GetMembers returns only public members, so private fields are not copied; data
                // behind a property is copied only if that property has a public setter.
                foreach (MemberInfo member in allMembers)
                {
                    //如果是字段FieldInfo
                    if (member.MemberType == MemberTypes.Field)
                    {
                        FieldInfo field = member as FieldInfo;
                        // Null values are skipped, leaving whatever the new instance's constructor
                        // set.
                        object value = field.GetValue(obj);
                        //1.如果可以复制调用该对象的克隆方法
                        if (value != null)
                        {
                            // Values that implement ICloneable, such as strings and arrays, are
                            // copied by their own Clone; for arrays this copies the element
                            // references, not the elements.
                            if (value is ICloneable)
                            {
                                field.SetValue(objCopy, (value as ICloneable).Clone());
                            }
                            else
                            {
                                field.SetValue(objCopy, Copy(value));
                            }
                        }
                    }
                    else if (member.MemberType == MemberTypes.Property)
                    {
                        PropertyInfo property = member as PropertyInfo;
                        MethodInfo setMethod = property.GetSetMethod();
                        // Read-only properties and indexers are skipped; GetSetMethod() with no
                        // argument returns only a public setter.
                        if (setMethod != null && property.GetIndexParameters().Length == 0)
                        {
                            object value = property.GetValue(obj, null);

                            if (value != null)
                            {
                                if (value is ICloneable)
                                {
                                    property.SetValue(objCopy, (value as ICloneable).Clone(), null);
                                }
                                else
                                {
                                    property.SetValue(objCopy, Copy(value), null);
                                }
                            }

                        }
                    }
                }
            }
            return objCopy;
        }
    }
}
