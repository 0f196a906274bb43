// Stand-in for the DTPicker WPF date-and-time picker control, which no registry here serves: a
// DatePicker for the day and a text box for the time (HH:mm:ss), both editing one bindable SelectedDate.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DTPicker
{
    public class DateTimePicker : UserControl
    {
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register(
            "SelectedDate", typeof(DateTime), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(DateTime.Today, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DateTimePicker)d).Show()));

        private const string TimeFormat = "HH:mm:ss";
        private readonly DatePicker datePicker = new DatePicker { VerticalContentAlignment = VerticalAlignment.Center };
        private readonly TextBox timeBox = new TextBox { Width = 60, VerticalContentAlignment = VerticalAlignment.Center };

        public DateTimePicker()
        {
            DockPanel.SetDock(timeBox, Dock.Right);
            Content = new DockPanel { Children = { timeBox, datePicker } };
            datePicker.SelectedDateChanged += (s, e) =>
            {
                if (datePicker.SelectedDate.HasValue) SetCurrentValue(SelectedDateProperty, datePicker.SelectedDate.Value.Date + SelectedDate.TimeOfDay);
            };
            timeBox.LostKeyboardFocus += (s, e) => ReadTime();
            timeBox.KeyDown += (s, e) => { if (e.Key == Key.Enter) ReadTime(); };
            Show();
        }

        public DateTime SelectedDate
        {
            get { return (DateTime)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        private void Show()
        {
            datePicker.SelectedDate = SelectedDate.Date;
            timeBox.Text = SelectedDate.ToString(TimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>Takes a changed, valid time from the box; anything else puts the shown time back.</summary>
        private void ReadTime()
        {
            DateTime time;
            if (timeBox.Text != SelectedDate.ToString(TimeFormat, CultureInfo.InvariantCulture) && DateTime.TryParseExact(timeBox.Text, new[] { TimeFormat, "HH:mm", "H:mm" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                SetCurrentValue(SelectedDateProperty, SelectedDate.Date + time.TimeOfDay);
            Show();
        }
    }
}
