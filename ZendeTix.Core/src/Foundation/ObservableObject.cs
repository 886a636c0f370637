/*
 * Base class for view models that raise PropertyChanged. Property setters call one of the Set
 * overloads. Each overload compares the old and new values with EqualityComparer<T>.Default,
 * stores the new value, and raises the event only when the two differ. The property name comes
 * from [CallerMemberName], from a string argument, or by reflection from a lambda such as () =>
 * Title. While the public IsCleanMode field is true, every notification is suppressed, but fields
 * are still assigned.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace ZendeTix.Core.Foundation
{
    /// <summary>
    /// 可观察到的对象
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        /// <summary>
        /// 是否处于清除模式（不产生属性通知，在某个极端情况下可以显著提高性能）
        /// </summary>
        public bool IsCleanMode;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 通知属性发生变化
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            // While clean mode is on, the change is dropped. Turning clean mode off later does not
            // replay it, so bindings keep the stale value until that property is raised again.
            if (IsCleanMode) { return; }
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 通知属性发生变化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyExpression"></param>
        protected virtual void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            // Returning here skips the expression walk when nobody is subscribed.
            if (PropertyChanged == null || IsCleanMode) { return; }

            string propertyName = GetPropertyName(propertyExpression);
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 获得属性名
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyExpression"></param>
        /// <returns></returns>
        protected string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null) { throw new ArgumentNullException("propertyExpression"); }

            // Only a member-access lambda is accepted, and the name of its outermost member is
            // returned. () => Title gives "Title", but () => Title.Length gives "Length".
            MemberExpression body = propertyExpression.Body as MemberExpression;
            if (body == null) { throw new ArgumentException("Invalid argument", "propertyExpression"); }

            PropertyInfo property = body.Member as PropertyInfo;
            // A lambda that reads a field rather than a property fails here.
            if (property == null) { throw new ArgumentException("Argument is not a property", "propertyExpression"); }

            return property.Name;
        }

        /// <summary>
        /// 设置属性
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="field"></param>
        /// <param name="newValue"></param>
        /// <param name="propertyExpression"></param>
        /// <returns></returns>
        protected bool Set<T>(Expression<Func<T>> propertyExpression, ref T field, T newValue)
        {
            // Equal values return false and raise no event. For reference types without an Equals
            // override, this is a reference comparison.
            if (EqualityComparer<T>.Default.Equals(field, newValue))
            {
                return false;
            }
            field = newValue;
            RaisePropertyChanged(propertyExpression);
            return true;
        }

        /// <summary>
        /// 设置属性
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="field"></param>
        /// <param name="newValue"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        protected bool Set<T>(string propertyName, ref T field, T newValue)
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue))
            {
                return false;
            }

            field = newValue;

            // An empty name still assigns the field and returns true, but raises nothing.
            if (!string.IsNullOrEmpty(propertyName)) { RaisePropertyChanged(propertyName); }

            return true;
        }

        /// <summary>
        /// 设置属性
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="field"></param>
        /// <param name="value"></param>
        /// <param name="propertyName"></param>
        /// <param name="onChanged"></param>
        /// <returns></returns>
        protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
			if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
			// The callback runs after the field is assigned and before PropertyChanged. It also
			// runs in clean mode, because only RaisePropertyChanged checks that flag.
			onChanged?.Invoke();

			if (!string.IsNullOrEmpty(propertyName)) { RaisePropertyChanged(propertyName); }

            return true;
        }
    }
}
