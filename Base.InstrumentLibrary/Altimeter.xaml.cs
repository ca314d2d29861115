/*
 * Drives an altimeter dial whose pointer sweeps 180 degrees over a span of 10^(CellNum+2) units:
 * setting Value recomputes the pointer angle and readout, and setting CellNum also rebuilds the
 * list-box item sources. A magnitude at or beyond the span pins the pointer at 90 degrees and
 * turns the readout border red.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Base.InstrumentLibrary
{
    public partial class Altimeter : UserControl
    {
        private int cellnum = 1;

        private double numval;

        public int CellNum
        {
            get { return cellnum; }
            set
            {
                this.cellnum = value;
                // Rebuilds the item sources at once; Window_Loaded clears the lists first, so
                // repeated sets add no duplicates.
                Window_Loaded(null, null);
                SetAngle();
            }
        }

        public double Value
        {
            get { return numval; }
            set
            {
                this.numval = value;
                SetAngle();
            }
        }

        List<string> LongNumList = new List<string>();
        List<string> MediumNumList = new List<string>();
        List<string> ShortNumList = new List<string>();

        public Altimeter()
        {
            InitializeComponent();
            this.Loaded += this.Window_Loaded;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.LongNumList.Clear();
            this.ShortNumList.Clear();
            this.MediumNumList.Clear();

            // LongNumList holds 20 labels for i = -10..9, with the first slot showing "10" rather
            // than "-10": 10, -9, ..., 0, ..., 9.
            int maxNum = 10;
            for (int i = -maxNum; i < maxNum; i++)
            {
                if (i == -maxNum)
                    this.LongNumList.Add(maxNum.ToString());
                else
                    this.LongNumList.Add(i.ToString());
            }

            // MediumNumList items have empty text; ShortNumList below gets "0".."199".
            for (int i = 0; i < 4 * maxNum; i++)
            {
                this.MediumNumList.Add(string.Empty);
            }

            for (int i = 0; i < 20 * maxNum; i++)
            {
                this.ShortNumList.Add(i.ToString());
            }

            // Assigning the same List instance again would not change the property value and so
            // would not refresh the list box, so these are cleared to null first.
            this.NumPathListBox.ItemsSource = null;
            this.MediumNumPathListBox.ItemsSource = null;
            this.LonePathListBox.ItemsSource = null;

            this.NumPathListBox.ItemsSource = this.LongNumList;
            this.MediumNumPathListBox.ItemsSource = this.MediumNumList;
            this.LonePathListBox.ItemsSource = this.LongNumList;
            this.MediumPathListbox.ItemsSource = this.MediumNumList;
            this.ShortPathListbox.ItemsSource = this.ShortNumList;
        }

        private void SetAngle()
        {
            double iabs = Math.Abs(this.numval);
            if (iabs >= Math.Pow(10, (cellnum + 2)))
            {
                this.ShortPoint_Rotate.Angle = 90;
                this.lblNumVal.Content = ShowNum(this.numval, true);
                this.bdNumVal.Background = new SolidColorBrush(Colors.Red);
                return;
            }

            // Truncates toward zero in steps of 10^CellNum, then restores the sign: with CellNum
            // 1, 567 gives 560 and -567 gives -560.
            decimal iTenNum = (decimal)Math.Pow(10.0, cellnum) * Math.Floor((decimal)iabs / (decimal)Math.Pow(10.0, cellnum));

            if (numval < 0)
            {
                iTenNum = -iTenNum;
            }

            this.ShortPoint_Rotate.Angle = this.GetRoateAngle(iTenNum);
            lblNumVal.Content = this.ShowNum(this.numval);
            this.bdNumVal.Background = new SolidColorBrush(Colors.LightGray);
        }


        private double GetRoateAngle(decimal numVal)
        {
            // Maps 0 to -90 and the full span to +90: with CellNum 1, 560 gives 560*180/1000 - 90
            // = 10.8 degrees, and -560 gives -190.8.
            return (double)(numVal * 180 / (decimal)(Math.Pow(10.0, (this.cellnum + 2))) - 90);
        }

        private string ShowNum(double dNum, bool IsAuto = false)
        {
            string strPST = string.Empty;
            // Decimals come from CellNum: 0→3, 1→2, 2→1, 3→0, and any other value keeps "#0". With
            // IsAuto, a magnitude of 100 or more picks 1, 2 or 3 from dNum instead.
            int INum = Math.Abs(cellnum);
            if (IsAuto == true)
            {
                if (Math.Abs(dNum) >= 10000)
                    INum = 3;
                else if (Math.Abs(dNum) >= 1000)
                    INum = 2;
                else if (Math.Abs(dNum) >= 100)
                    INum = 1;
            }
            string strFormate = "#0";
            switch (INum)
            {
                case 0:
                    strFormate = "#0.000";
                    break;
                case 1:
                    strFormate = "#0.00";
                    break;
                case 2:
                    strFormate = "#0.0";
                    break;
                case 3:
                    strFormate = "#0";
                    break;
                default:
                    break;
            }

            // Formats the numval field, not dNum, and pads the unsigned part to six characters
            // before adding the sign: CellNum 1 and -5.5 give "5.50", then "005.50", then
            // "-005.50".
            if (numval < 0)
                strPST = "-" + Math.Abs(numval).ToString(strFormate).PadLeft(6, '0');
            else
                strPST = numval.ToString(strFormate).PadLeft(6, '0');

            return strPST;
        }
    }
}
