// Local stand-in for the AjaxControlToolkit library (not the real one): lets Mono's page
// compiler turn a date written in markup into code, which its DateTimeConverter cannot.
// Also compiled into the AjaxControlToolkitPlus stand-in.
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

namespace AjaxControlToolkit
{
    internal class MarkupDateConverter : DateTimeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return new InstanceDescriptor(typeof(DateTime).GetConstructor(new[] { typeof(long) }), new object[] { ((DateTime)value).Ticks });
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
