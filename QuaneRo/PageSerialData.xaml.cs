/*
 * Lists the recorded "NavData-*" files from the program's Data folder and lets the user reveal one
 * in Explorer or show its track on the map. The file list is built when the page is constructed
 * and again on each Refresh click, and it binds FileInfo objects so the context-menu handlers can
 * read the chosen file from their DataContext. Showing a track goes through ParentWindow, which
 * must be set before that menu item is used.
 */
using Base.Helper;
using Base.SerialCom;
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.WindowsPresentation;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QuaneRo
{
    /// <summary>
    /// PageSerialData.xaml 的互動邏輯
    /// </summary>
    public partial class PageSerialData : Page, IParentWin
    {
        /// <summary>
        /// Set by the hosting window through IParentWin; if it is still null, DataMenu_Map_Click
        /// throws and the warning box reports it.
        /// </summary>
        public MainWindow ParentWindow { get; set; }

        public PageSerialData()
        {
            InitializeComponent();
            GetFileList();
        }

        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            GetFileList();
        }

        private void GetFileList()
        {
            try
            {
                // Cleared first so that a missing folder or a failed listing leaves an empty list
                // instead of stale entries.
                this.DataFileList.ItemsSource = null;
                // The recordings folder under the program's base directory, where FileHelper
                // writes them, whatever the current directory.
                string dataDir = Safe.GetMapPath("\\Data\\");
                if (!Directory.Exists(dataDir))
                {
                    return;
                }

                List<FileInfo> arrayFileInfo = new List<FileInfo>();
                // Only files whose names begin with "NavData-" are listed; other files in Data are
                // ignored.
                var files = Directory.GetFiles(dataDir, "NavData-*");
                Array.Reverse(files);
                foreach (string item in files)
                {
                    FileInfo fileInfo = new FileInfo(item);
                    arrayFileInfo.Add(fileInfo);
                }
                this.DataFileList.ItemsSource = arrayFileInfo;
            }
            catch (Exception)
            {
            }
        }


        private void DataFileList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Acts only when the element under the pointer is a TextBlock, and its text is
                // taken as the file name relative to the Data folder.
                if (e.Device.Target is TextBlock textBlock)
                {
                    string name = textBlock.Text;
                    Process.Start("Explorer.exe", $"/select,{Path.Combine(Safe.GetMapPath("\\Data\\"), name)}");
                }
            }
            catch (Exception)
            {

            }
        }

        private void DataMenu_OpenFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The menu item inherits the row's FileInfo as DataContext; if the source is not a
                // MenuItem, the null dereference is caught and silently ignored.
                var fileInfo = (e.Source as MenuItem).DataContext as FileInfo;
                if (fileInfo is null || string.IsNullOrWhiteSpace(fileInfo.Name))
                {
                    return;
                }

                Process.Start("Explorer.exe", $"/select,{fileInfo.FullName}");
            }
            catch (Exception)
            {
            }
        }

        private void DataMenu_Map_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var fileInfo = (e.Source as MenuItem).DataContext as FileInfo;
                if (fileInfo is null || string.IsNullOrWhiteSpace(fileInfo.Name))
                {
                    return;
                }

                ParentWindow.ShowMap(fileInfo);
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, map failures are shown to the user instead of being
                // swallowed.
                System.Windows.MessageBox.Show("显示轨迹异常：" + ex.Message, "异常提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
