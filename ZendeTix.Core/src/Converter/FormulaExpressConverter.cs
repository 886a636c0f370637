/*
 * Builds an expression from the bound value and the parameter, evaluates it with FormulaDeal, and
 * returns the decimal result as a double.
 */
using System;
using ZendeTix.Core.Util;
using Xamarin.Forms;

namespace ZendeTix.Core.Converter
{
    public  class FormulaExpressConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var fomular = new ZendeTix.Core.Util.FormulaDeal();
            // The value's text comes before the parameter, so value 12 with parameter "*2" passes
            // the text "12*2" to SpiltExpression. A null value adds nothing to the text.
            string express = value + ConvertHelper.ObjToStr(parameter);
            decimal fee = fomular.SpiltExpression(express);
            return ConvertHelper.ObjToDouble(fee);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var fomular = new ZendeTix.Core.Util.FormulaDeal();
            string express = value + ConvertHelper.ObjToStr(parameter);
            decimal fee = fomular.SpiltExpression(express);
            return ConvertHelper.ObjToDouble(fee);
        }
    }
}
