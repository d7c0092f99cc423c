/*
 * Reflection helpers: one copies property values between two objects by matching properties on
 * their position in GetProperties order. The other creates an instance of a type named by
 * namespace and class and calls its ShowDialogInTab method. Neither keeps any state.
 */
using System;
using System.Reflection;

using System.Windows.Forms;

namespace DORLANIA.Reflect
{
    /// <summary>
    /// 用反射就可以少些很多类，是设计模式的原理机制。集成了一些实现功能的类 
    /// </summary>
    public static class CommonReflect
    {
        /// <summary>
        /// 实例化一个对象然后，反射相关属性值
        /// </summary>
        /// <remarks>
        /// 用反射就可以少些很多类，是设计模式的原理机制。
        /// </remarks>        
        /// <param name="target"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public static object CopyFrom(object target, object source)
        {
            Type type = target.GetType();
            Type typeSource = source.GetType();

            PropertyInfo[] sourceProperties = typeSource.GetProperties();
            PropertyInfo[] targetProperties = type.GetProperties();
            // Properties pair by index, not by name, and GetProperties order is not guaranteed.
            // Values flow from target into source, and source is returned; a read-only property or
            // a type mismatch at any index throws.
            for (int count = 0; count < sourceProperties.Length && count < targetProperties.Length; count++) 
            {
                sourceProperties[count].SetValue(source, targetProperties[count].GetValue(target, null), null);
            }
            return source;
        }

        #region 
        /// <summary>
        /// 用反射机制，创建某一类型的实例，并显示出来
        /// </summary>
        /// <param name="className">类名</param>
        /// <param name="typeNamespace">namespace</param>
        public static void ShowDialogInTab(Assembly asm, string className, string typeNamespace)
        {
            try
            {
                typeNamespace += ".";
                Type type = asm.GetType(typeNamespace + className);

                if (type == null)
                {
                    MessageBox.Show("Invalid type");
                    return;
                }

                object owner = Activator.CreateInstance(type);
                // GetMethod returns null when no such method exists, and the resulting exception
                // is caught and shown. Exceptions from the invoked method arrive wrapped, which is
                // why the InnerException message is preferred.
                type.GetMethod("ShowDialogInTab", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, new object[0]);
            }
            catch (Exception ex)
            {
                MessageBox.Show((ex.InnerException ?? ex).Message);
            }
        }
        #endregion
    }
}
