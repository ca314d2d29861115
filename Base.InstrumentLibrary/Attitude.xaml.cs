/*
 * Drives an attitude indicator: SetRoll rotates both the horizon and the roll pointer by the
 * negated roll, and SetPitch shifts the horizon by twice the pitch and shows only the pitch-ladder
 * rungs within 30 of it. The first Loaded event fills the roll-scale lists and builds the ladder,
 * 37 rungs for i = -18..18 plus left and right labels on even rungs, each placed by MultiBindings
 * that feed Mark_ROOT's actual size and a fixed offset to CalcHalfConverter. Each ladder element
 * is registered by name in WaterLineGroup so SetViewPitch can look it up, so a pitch set before
 * loading only moves the horizon.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Data;

namespace Base.InstrumentLibrary
{
    public partial class Attitude : UserControl
    {
        private double viewAngle = 0;
        private double viewTrans = 0;
        private List<string> numberSource = new List<string>();
        private List<string> ShortNumList = new List<string>();
        private List<string> MediumNumList = new List<string>();
        /// <summary>
        /// Set at the end of Window_Loaded so a later Loaded event doesn't build the ladder twice;
        /// RegisterName throws on a name already registered.
        /// </summary>
        private bool IsLoaded;

        public double SetRoll
        {
            // Roll is negated before rotating, so a roll of 10 turns both transforms to -10; the
            // stored value is read back through GetRoll.
            set { viewAngle = value; SetViewAngle(-viewAngle); }
        }

        public double GetRoll
        {
            get { return viewAngle; }
        }

        public double SetPitch
        {
            set { viewTrans = value; SetViewPitch(viewTrans); }
        }

        public double GetPitch
        {
            get { return viewTrans; }
        }

        private void SetViewPitch(double dnum)
        {
            // Rung i is labelled 5*i and gets a vertical offset of 10*i, also two units per pitch
            // unit, so this shift moves the ladder on the same scale.
            PART_Trans.Y = 2 * dnum;
            for (int i = -18; i <= 18; i++)
            {
                // Negative indices use an underscore, e.g. -4 gives "waterline_4", because an
                // element name can't contain a minus sign; these must match the names built in
                // Window_Loaded.
                string waterlineKeyName = "waterline" + ((i < 0) ? "_" + (-i) : i.ToString());
                string textleftKeyName = "txtWaterLeft" + ((i < 0) ? "_" + (-i) : i.ToString());
                string textrightkeyName = "txtWaterRight" + ((i < 0) ? "_" + (-i) : i.ToString());

                Line lineWater = this.WaterLineGroup.FindName(waterlineKeyName) as Line;
                TextBlock txtLeft = this.WaterLineGroup.FindName(textleftKeyName) as TextBlock;
                TextBlock txtRigth = this.WaterLineGroup.FindName(textrightkeyName) as TextBlock;
                // Odd rungs have no labels, so their label lookups return null; labels are only
                // touched when their rung exists.
                if (lineWater != null)
                {
                    // A rung shows when its value 5*i lies within 30 of the pitch: pitch 12 shows
                    // i = -3..8, since |12+15| = 27 but |12+20| = 32, and |12-40| = 28 but |12-45|
                    // = 33.
                    if (Math.Abs((dnum - i * 5)) <= 30)
                    {
                        lineWater.Visibility = System.Windows.Visibility.Visible;
                        if (txtLeft != null)
                            txtLeft.Visibility = System.Windows.Visibility.Visible;
                        if (txtRigth != null)
                            txtRigth.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        lineWater.Visibility = System.Windows.Visibility.Collapsed;
                        if (txtLeft != null)
                            txtLeft.Visibility = System.Windows.Visibility.Collapsed;
                        if (txtRigth != null)
                            txtRigth.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
        }

        private void SetViewAngle(double degree)
        {
            PART_Rotate.Angle = degree;
            Pointer_Rotate.Angle = degree;
        }

        public Attitude()
        {
            InitializeComponent();
            this.Loaded += this.Window_Loaded;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsLoaded) return;

            // Twelve roll labels at 30-unit steps: i up to 270 gives i-90, i.e. -90..180, and 300
            // and 330 wrap to -150 and -120, so the labels stay within -180..180.
            for (int i = 0; i < 360; i += 30)
            {
                if (i <= 270)
                {
                    this.numberSource.Add((i - 90).ToString());
                }
                else
                {
                    this.numberSource.Add((i - 90 - 360).ToString());
                }
            }

            // 72 items at 5-unit steps go to longTickPathListbox and 36 at 10-unit steps to
            // TickPathListbox.
            for (int i = 0; i < 360; i += 5)
            {
                this.ShortNumList.Add(i.ToString());
            }

            for (int i = 0; i < 360; i += 10)
            {
                this.MediumNumList.Add(i.ToString());
            }

            this.numberPathListBox.ItemsSource = this.numberSource;
            this.longTickPathListbox.ItemsSource = this.ShortNumList;
            this.TickPathListbox.ItemsSource = this.MediumNumList;

            for (int i = -18; i <= 18; i++)
            {
                Line line;
                // Only even rungs get labels, reading 5*i from -90 to 90 in steps of 10.
                if (i % 2 == 0)
                {
                    TextBlock txtTempLeft = new TextBlock()
                    {
                        Name = "txtWaterLeft" + ((i >= 0) ? i.ToString() : "_" + (-i)),
                        Text = ((5 * i)).ToString()
                    };
                    txtTempLeft.SetResourceReference(TextBlock.StyleProperty, "txtRightMark");
                    // Rungs beyond index 6 start collapsed, matching the ±30 window SetViewPitch
                    // applies at pitch 0.
                    if (Math.Abs(i) > 6)
                        txtTempLeft.Visibility = System.Windows.Visibility.Collapsed;

                    MultiBinding mbleft = new MultiBinding()
                    {
                        Converter = new CalcHalfConverter(),
                        Mode = BindingMode.OneWay
                    };
                    mbleft.Bindings.Add(new Binding("ActualWidth") { ElementName = "Mark_ROOT" });
                    // The second binding supplies a constant offset; the left label gets 73 and
                    // the right one -42.
                    mbleft.Bindings.Add(new Binding() { Source = 73 });

                    MultiBinding mbtop = new MultiBinding()
                    {
                        Converter = new CalcHalfConverter(),
                        Mode = BindingMode.OneWay
                    };
                    mbtop.Bindings.Add(new Binding("ActualHeight") { ElementName = "Mark_ROOT" });
                    // Label tops get 10*i+10, ten more than their rung's 10*i.
                    mbtop.Bindings.Add(new Binding() { Source = (10 * i + 10) });


                    txtTempLeft.SetBinding(Canvas.LeftProperty, mbleft);
                    txtTempLeft.SetBinding(Canvas.TopProperty, mbtop);

                    this.WaterLineGroup.Children.Add(txtTempLeft);
                    // Naming an element created in code does not add it to a namescope;
                    // registering it lets FindName in SetViewPitch find it.
                    this.WaterLineGroup.RegisterName(txtTempLeft.Name, txtTempLeft);

                    TextBlock txtTempRight = new TextBlock()
                    {
                        Name = "txtWaterRight" + ((i >= 0) ? i.ToString() : "_" + (-i)),
                        Text = ((5 * i)).ToString()
                    };
                    txtTempRight.SetResourceReference(TextBlock.StyleProperty, "txtLeftMark");
                    if (Math.Abs(i) > 6)
                        txtTempRight.Visibility = System.Windows.Visibility.Collapsed;

                    MultiBinding mbright = new MultiBinding()
                    {
                        Converter = new CalcHalfConverter(),
                        Mode = BindingMode.OneWay
                    };
                    mbright.Bindings.Add(new Binding("ActualWidth") { ElementName = "Mark_ROOT" });
                    mbright.Bindings.Add(new Binding() { Source = -42 });

                    MultiBinding mbtopr = new MultiBinding()
                    {
                        Converter = new CalcHalfConverter(),
                        Mode = BindingMode.OneWay
                    };
                    mbtopr.Bindings.Add(new Binding("ActualHeight") { ElementName = "Mark_ROOT" });
                    mbtopr.Bindings.Add(new Binding() { Source = (10 * i + 10) });

                    txtTempRight.SetBinding(Canvas.LeftProperty, mbright);
                    txtTempRight.SetBinding(Canvas.TopProperty, mbtopr);

                    this.WaterLineGroup.Children.Add(txtTempRight);
                    this.WaterLineGroup.RegisterName(txtTempRight.Name, txtTempRight);
                }

                line = new Line()
                {
                    Name = "waterline" + ((i >= 0) ? i.ToString() : "_" + (-i)),
                    StrokeThickness = 1,
                    Stroke = new SolidColorBrush(Colors.White)
                };
                if (Math.Abs(i) > 6)
                    line.Visibility = System.Windows.Visibility.Collapsed;

                MultiBinding mbx1 = new MultiBinding()
                {
                    Converter = new CalcHalfConverter(),
                    Mode = BindingMode.OneWay
                };
                mbx1.Bindings.Add(new Binding("ActualWidth") { ElementName = "Mark_ROOT" });
                // Even rungs get horizontal offsets of ±40 and odd rungs ±25, so labelled rungs
                // get the larger offsets.
                mbx1.Bindings.Add(new Binding() { Source = (i % 2 == 0) ? 40 : 25 });

                MultiBinding mbx2 = new MultiBinding()
                {
                    Converter = new CalcHalfConverter(),
                    Mode = BindingMode.OneWay
                };
                mbx2.Bindings.Add(new Binding("ActualWidth") { ElementName = "Mark_ROOT" });
                mbx2.Bindings.Add(new Binding() { Source = (i % 2 == 0) ? -40 : -25 });

                MultiBinding mby = new MultiBinding()
                {
                    Converter = new CalcHalfConverter(),
                    Mode = BindingMode.OneWay
                };
                mby.Bindings.Add(new Binding("ActualHeight") { ElementName = "Mark_ROOT" });
                mby.Bindings.Add(new Binding() { Source = 10 * i });

                line.SetBinding(Line.X1Property, mbx1);
                line.SetBinding(Line.X2Property, mbx2);
                // Y1 and Y2 share one binding, so every rung is horizontal.
                line.SetBinding(Line.Y1Property, mby);
                line.SetBinding(Line.Y2Property, mby);

                this.WaterLineGroup.Children.Add(line);
                this.WaterLineGroup.RegisterName(line.Name, line);
            }

            IsLoaded = true;
        }
    }
}
