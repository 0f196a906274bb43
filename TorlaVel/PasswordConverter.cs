/*
 * Multi-binding converter: Convert returns a shallow copy of the bound values array, and
 * ConvertBack turns a List of PasswordBox into an array.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace TorlaVel {
    public class PasswordConverter : IMultiValueConverter {

        public object Convert(object[] values, Type type, object obj, CultureInfo cultureInfo) => values.Clone();
        public object[] ConvertBack(object values, Type[] type, object obj, CultureInfo cultureInfo) => (values as List<PasswordBox>).ToArray();
    }
}
