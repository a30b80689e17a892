/*
 * Provides a barcode prefix check and four one-way WPF value converters: one turns a list row into
 * its 1-based position, and three map a bool flag to a brush. The converters do not depend on each
 * other, and each ConvertBack throws, so bindings using them can only flow from source to target.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace RFIDReaderTC.Commons
{
    /// <summary>
    /// 프로젝트의 자주쓰는 코드들을 모아놓은 Static Class 또는 확장 메서드 클래스입니다.
    /// </summary>
    public class Common
    {
        /// <summary>
        /// 바코드 체크
        /// </summary>
        /// <param name="strCheck">"TS","TI","TK","TC","TI"형태로 바코드 시작 문자 입력 .. ","로 구분.</param>
        /// <param name="barcode">바코드</param>
        /// <returns>값이 일치하면 true</returns>
        public static bool checkBarcode(string strCheck, string barcode)
        {
            // Prefixes are split on commas without trimming, so "TS, TI" yields " TI" with a
            // leading space, which matches only barcodes that start with a space.
            string[] prefixes = strCheck.Split(',');

            foreach(string prefix in prefixes)
            {
                // This is a case-insensitive starts-with test, and the length check keeps
                // Substring from throwing on a short barcode. For example, with "TS,TI" and
                // "ti123", "TS" fails, then "ti" equals "ti" and true is returned. An empty
                // prefix, as from a trailing comma, matches every barcode.
                if (barcode.Length >= prefix.Length && barcode.Substring(0, prefix.Length).ToLower() == prefix.ToLower())
                    return true;
            }

            return false;
        }
    }

    /// <summary>
    /// 리스트 뷰 인덱스 컨버터
    /// </summary>
    public class IndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding must pass the owning ListView as ConverterParameter, because its
            // ItemContainerGenerator is dereferenced below.
            ListView listView = parameter as ListView;
            var item = value as ListViewItem;


            // When the bound value is not itself the container, the enclosing ListViewItem is
            // looked up from the element.
            if (item == null)
                item = System.Windows.Controls.ItemsControl
                .ContainerFromElement(listView, value as DependencyObject)
                    as ListViewItem;


            var index = listView.ItemContainerGenerator
            .IndexFromContainer(item);


            // IndexFromContainer is zero-based, so the first row shows 1; a container not produced
            // by this list gives -1, which shows as 0.
            return System.Convert.ToDouble(index) + 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 색상 컨버터
    /// </summary>
    public class EllipseFillConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast requires a bool value; null or any other type throws.
            bool tag = (bool)value;

            if (tag == true)
                return Brushes.Red;   // 등록되지 않음.

            return Brushes.Green;     // 등록됨.
        }

        public object ConvertBack(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 색상 컨버터
    /// </summary>
    public class RunTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool tag = (bool)value;

            // Unlike EllipseFillConverter, false hides the text with a transparent brush and true
            // shows it in red.
            if (tag == false)
                return Brushes.Transparent;   // 등록되지 않음.

            return Brushes.Red;     // 등록됨.
        }

        public object ConvertBack(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 색상 컨버터
    /// </summary>
    public class ReadRunTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool tag = (bool)value;

            // Same mapping as RunTextConverter, except that true gives black.
            if (tag == false)
                return Brushes.Transparent;   // 등록되지 않음.

            return Brushes.Black;     // 등록됨.
        }

        public object ConvertBack(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
