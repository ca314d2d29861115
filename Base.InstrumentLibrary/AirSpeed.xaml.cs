/*
 * Shows an airspeed dial: setting Speedval turns the needle through PART_Rotate and writes the raw
 * value to lblNumVal, while the first Loaded event fills four lists of scale values from 0 to 200
 * and binds them to the XAML list boxes that draw ticks and labels.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Base.InstrumentLibrary
{
   public partial class AirSpeed : UserControl
    {
       private double speedval;
       public double Speedval
       {
           get
           {
               return speedval;
           }
           set
           {
               this.speedval = value;
               // Maps 0–200 onto -120..+120 degrees at 1.2 degrees per unit: 0 gives -120, 100
               // gives 0, 200 gives 120; nothing clamps it, so 250 gives 180.
               this.PART_Rotate.Angle = -120.0 + 120.0 * 2 / 200 * speedval;
               lblNumVal.Content = this.speedval;
           }
       }

        public AirSpeed()
        {
            InitializeComponent();
            this.Loaded += this.Window_Loaded;
        }

        List<string> LongNumList = new List<string>();
        List<string> MediumNumList = new List<string>();
        List<string> ShortNumList = new List<string>();
        List<string> MiniNumList = new List<string>();

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the visual tree, and the lists are
            // never cleared, so this guard keeps them from growing.
            if (this.MiniNumList.Count > 0) return;

            // Steps of 5, 10, 20 and 20 give 41, 21, 11 and 11 entries.
            int maxNum = 200;
            for (int i = 0; i <= maxNum; i = i + 5)
            {
                this.MiniNumList.Add(i.ToString());
            }

            for (int i = 0; i <= maxNum; i = i + 10)
            {
                this.ShortNumList.Add(i.ToString());
            }

            for (int i = 0; i <= maxNum; i = i + 20)
            {
                this.MediumNumList.Add(i.ToString());
            }

            for (int i = 0; i <= maxNum; i = i + 20)
            {
                this.LongNumList.Add(i.ToString());
            }

            this.TextPathListBox.ItemsSource = this.LongNumList;
            this.LonePathListBox.ItemsSource = this.LongNumList;
            this.MediumPathListbox.ItemsSource = this.MediumNumList;
            this.ShortPathListbox.ItemsSource = this.ShortNumList;
            this.MiniPathListbox.ItemsSource = this.MiniNumList;
        }


    }
}
