/*
 * Code-behind for the control card window. The constructor sets the UI culture from the registry
 * and restores the saved window size before the markup is built, then takes the WinForms browser
 * hosted in WfhSample. Typing a report path points that browser at it, and each finished document
 * load opens a print preview after a short pause. Closing the window offers to save through the
 * view model and stores the window size.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Effects;
using System.Xml.Serialization;
using Microsoft.Win32;
using ComboBox = System.Windows.Controls.ComboBox;
using TextBox = System.Windows.Controls.TextBox;
using Binding = System.Windows.Data.Binding;
using CheckBox = System.Windows.Controls.CheckBox;
using DataGrid = System.Windows.Controls.DataGrid;
using MessageBoxOptions = System.Windows.MessageBoxOptions;
using Button = System.Windows.Controls.Button;
using ListBox = System.Windows.Controls.ListBox;
using WebBrowser = System.Windows.Forms.WebBrowser;
using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Cursors = System.Windows.Input.Cursors;

namespace ShewhartControlCards
{
	/// <summary>
	/// Представление панели Карта Шухарта
	/// </summary>
	public partial class ShewhartView
	{
		public ShewhartView()
		{
			// Runs before InitializeComponent so the chosen culture is already in place when the
			// markup loads.
			GetLanguage();			
			SetWindowSize();
			InitializeComponent();
			webBrowser =  WfhSample.Child as WebBrowser;
		}
		
		private void GetLanguage()
		{
			try
			{
				using RegistryKey parametersKey = Registry.LocalMachine.OpenSubKey(Environment.Is64BitOperatingSystem
					? @"SOFTWARE\Wow6432Node\Rennodex\Panels"
					: @"SOFTWARE\Rennodex\Panels");
				// Stays empty when the key is absent, which selects en-US below; only the exact
				// value "rus" gives ru-RU.
				string userLang = "";
				if (parametersKey != null)
				{
					// A missing Language value makes ToString throw, so control goes to the catch
					// and the culture is left unchanged.
					userLang = parametersKey.GetValue("Language").ToString();
				}
				Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(userLang.Equals("rus") ? "ru-RU" : "en-US");
			}
			catch (Exception exception)
			{
				Logger.Write(exception);
			}
		}
		
		private WebBrowser webBrowser = new WebBrowser() ;

		private void SetWindowSize()
		{
			try
			{
				Width = Properties.Settings.Default.Width;
				Height = Properties.Settings.Default.Height;
			}
			catch (Exception exception)
			{
				Logger.Write(exception);
			}
		}
		
		private void VerticalSplitter_OnMouseEnter(object sender, MouseEventArgs e)
		{
			// OverrideCursor applies to the whole application, so the matching leave handler must
			// reset it to null.
			Mouse.OverrideCursor = System.Windows.Input.Cursors.SizeWE;
		}

		private void VerticalSplitter_OnMouseLeave(object sender, MouseEventArgs e)
		{
			Mouse.OverrideCursor = null;
		}

		private void HorizontalSplitter_OnMouseEnter(object sender, MouseEventArgs e)
		{
			Mouse.OverrideCursor = System.Windows.Input.Cursors.SizeNS;
		}

		private void HorizontalSplitter_OnMouseLeave(object sender, MouseEventArgs e)
		{
			Mouse.OverrideCursor = null;
		}

		/// <summary>
		/// Обработчик закрытия окна
		/// </summary>
		private void ShewhartView_OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			MessageBoxResult res = MessageBox.Show("Сохранить изменения?", "Сохранить изменения?", 
						MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

			// Yes saves and then closes, and No closes without saving.
			if (res == MessageBoxResult.Yes)
				((ShewhartViewModel) DataContext).Save();
			else if(res == MessageBoxResult.Cancel)
			{
				// Cancel keeps the window open and returns early, so the size is not stored
				// either.
				e.Cancel = true;
				return;
			}
			
			// The size is stored only when the window is sized by hand, not while it sizes itself
			// to its content.
			if (SizeToContent == SizeToContent.Manual)
			{
				Properties.Settings.Default.Height = Height;
				Properties.Settings.Default.Width = Width;
				Properties.Settings.Default.Save();
			}
		}		

		/// <summary>
		/// Обработчик выбора печати
		/// </summary>
		private void WBrowserOnCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			var backgroundWorker = new System.ComponentModel.BackgroundWorker();
			// The 200 ms wait runs off the UI thread, so the window stays responsive while the
			// loaded page settles.
			backgroundWorker.DoWork += (o, args) =>
			{
				Thread.Sleep(200);
			};
        
			// RunWorkerCompleted is raised back on the UI thread, where the browser's print
			// preview dialog can be shown.
			backgroundWorker.RunWorkerCompleted += (o, args) =>
			{
				webBrowser.ShowPrintPreviewDialog();
			};
			backgroundWorker.RunWorkerAsync();
		}

		/// <summary>
		/// Обработчик события изменения пути к отчету
		/// </summary>
		private void TxtReport_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			TextBox txt= sender as TextBox ;

			// The browser follows the text only once it is an absolute URI; an empty, partial or
			// relative path is passed over.
			if (Uri.TryCreate(txt.Text, UriKind.Absolute, out Uri url))
			{
				// For example, "C:\reports\r.html" parses as a file URI and is loaded.
				webBrowser.Url = url;
				webBrowser.Refresh();
			}
		}
	}
}
