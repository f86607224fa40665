/*
 * Wraps a DefaultButton around a value of type T, given at construction and kept in a settable
 * property.
 */
using System;
using Xamarin.Forms;

namespace Melreza.Core.Views.CustomControls
{
    class DefaultButtonTyped<T>: DefaultButton
    {
        public T Object { get; set; }
        public DefaultButtonTyped(T obj):base()
        {
            this.Object = obj;
        }
    }
}
