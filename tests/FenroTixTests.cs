using System;
using System.Reflection;
using System.Windows.Forms;
using FenroTix;
using FenroTix.UI;
using Microsoft.Win32;
using PeerSynergy.UI;
using Xunit;

namespace SayTunes.Tests
{
	public class FenroTixTests : IDisposable
	{
		public void Dispose()
		{
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\SayTunesTests", false);
			Registry.LocalMachine.DeleteSubKeyTree(@"Software\SayTunesTests", false);
		}

		static string NewSoftwareKey()
		{
			return @"SayTunesTests\" + Guid.NewGuid().ToString("N");
		}

		static FenroTixManager NewManager(string serial)
		{
			FenroTixManager manager = new FenroTixManager(new RegistryKeyFenroTixSerialNumberStore(NewSoftwareKey()));
			manager.ApplicationUniqueID = "TEST-APP";
			manager.SerialNumber = serial;
			return manager;
		}

		[Fact]
		public void MachineFingerprintIsStableAndAlphanumeric()
		{
			string fingerprint = CustomLicense.GetMachineFingerprint();
			Assert.Equal(fingerprint, CustomLicense.GetMachineFingerprint());
			Assert.Matches("^[A-Z0-9]{22}$", fingerprint);
		}

		[Fact]
		public void CustomLicenseRefusesAKeyNotMadeForThisMachine()
		{
			Assert.False(CustomLicense.ValidateCustomLicense("TEST-APP", "NOTAKEY"));
			Assert.False(CustomLicense.ValidateCustomLicense("TEST-APP", CustomLicense.GetMachineFingerprint()));
		}

		[Fact]
		public void EngineIsInstalledAndRefusesSerialsAndCustomKeys()
		{
			Assert.True(NewManager(null).CheckInstall());
			Assert.False(NewManager("ENGINE-SERIAL-1").Validate());
			Assert.False(NewManager("CSTK:WRONGKEY").Validate());
			Assert.False(NewManager("CSTK:").Validate());
			Assert.False(NewManager("ENGINE-SERIAL-1").ManualActivate());
			Assert.False(NewManager("CSTK:WRONGKEY").ManualActivate());
		}

		[Fact]
		public void PurchaseStaysUnpaidAndStoresNoSerial()
		{
			FenroTixManager manager = NewManager(null);
			Assert.False(manager.Purchase());
			Assert.Null(manager.SerialNumber);
			manager.CheckForUpdate();
		}

		[Fact]
		public void BuyNowImageIsAnImage()
		{
			using (System.Drawing.Image image = FenroTixManager.GetBuyNowImage())
				Assert.True(image.Width > 0 && image.Height > 0);
			Ui.Do(delegate
			{
				using (BuyNowControl control = new BuyNowControl())
					Assert.NotNull(control.ButtonBuyNow.Image);
			});
		}

		[Fact]
		public void SerialNumberStoreKeepsTheSerialInTheRegistry()
		{
			string key = NewSoftwareKey();
			RegistryKeyFenroTixSerialNumberStore store = new RegistryKeyFenroTixSerialNumberStore(key);
			Assert.Null(store.SerialNumber);
			store.SerialNumber = "SERIAL-42";
			Assert.Equal("SERIAL-42", new RegistryKeyFenroTixSerialNumberStore(key).SerialNumber);
			Assert.Null(store.PreviewCertificate);
			using (RegistryKey k = Registry.CurrentUser.CreateSubKey(@"Software\" + key))
				k.SetValue("previewCert", "CERT-7");
			Assert.Equal("CERT-7", new FenroTixManager(store).PreviewCertificate);
		}

		[Fact]
		public void TrialStartDateIsKeptPerRevision()
		{
			string key = NewSoftwareKey();
			Assert.Equal(DateTime.Today, new TrialTracker(key, 1).StartTime);

			// an earlier start of revision 1, as an older run saved it
			Type settingsType = typeof(TrialTracker).Assembly.GetType("FenroTix.TrialSettings");
			object settings = Activator.CreateInstance(settingsType, true);
			settingsType.GetField("StartDate").SetValue(settings, new DateTime(2020, 3, 1));
			settingsType.GetField("RevisionNumber").SetValue(settings, 1);
			string saved = (string)settingsType.GetMethod("Serialize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(settings, null);
			using (RegistryKey k = Registry.CurrentUser.CreateSubKey(@"Software\" + key))
				k.SetValue("tkx", saved);

			Assert.Equal(new DateTime(2020, 3, 1), new TrialTracker(key, 1).StartTime);
			Assert.Equal(DateTime.Today, new TrialTracker(key, 2).StartTime);
			Assert.Equal(DateTime.Today, new TrialTracker(key, 2).StartTime);
		}

		[Fact]
		public void CorruptTrialDataStartsTheTrialToday()
		{
			string key = NewSoftwareKey();
			using (RegistryKey k = Registry.CurrentUser.CreateSubKey(@"Software\" + key))
				k.SetValue("tkx", Convert.ToBase64String(new byte[] { 1, 2, 3 }));
			Assert.Equal(DateTime.Today, new TrialTracker(key, 1).StartTime);
		}

		[Fact]
		public void RunningTimeCounterAddsUpElapsedTime()
		{
			RunningTimeCounter counter = new RunningTimeCounter();
			System.Threading.Thread.Sleep(60);
			TimeSpan first = counter.GetElapsedTime();
			System.Threading.Thread.Sleep(60);
			TimeSpan second = counter.GetElapsedTime();
			Assert.True(first.TotalMilliseconds >= 50);
			Assert.True(second - first >= TimeSpan.FromMilliseconds(50));
		}

		[Fact]
		public void ProductListingsAreListed()
		{
			ProductListing[] listings = ProductListings.GetProductListings();
			Assert.Equal(2, listings.Length);
			Assert.Equal("PeerSynergy Desktop Sharing", listings[0].Name);
			Assert.Equal("8DD45067-52B2-4301-97E6-122035599239", listings[1].ApplicationUniqueID);
		}

		[Fact]
		public void LicenseRequestNamesTheApplicationAndComputer()
		{
			Ui.Do(delegate
			{
				using (LicenseRequestForm form = new LicenseRequestForm())
				{
					form.SetInfo("SayTunes", "APP-ID-1");
					string text = Ui.Find(form, "textBoxEmailContent").Text;
					Assert.Contains("Application: SayTunes", text);
					Assert.Contains("Application ID: APP-ID-1", text);
					Assert.Contains("Computer ID: " + CustomLicense.GetMachineFingerprint(), text);
				}
			});
		}

		[Fact]
		public void TrialExpiredControlThanksTheApplication()
		{
			Ui.Do(delegate
			{
				using (TrialExpiredControl control = new TrialExpiredControl())
				{
					control.SetApplicationName("SayTunes");
					Assert.Equal("Thanks for trying out SayTunes!", Ui.Find(control, "labelThanks").Text);
				}
			});
		}

		[Fact]
		public void ManualActivationKeepsTheTypedSerialAndRefusesIt()
		{
			FenroTixManager manager = NewManager(null);
			ManualActivationForm dialog = null;
			Ui.Run<ManualActivationForm>(delegate
			{
				dialog = new ManualActivationForm();
				dialog.SetFenroTixManager(manager);
				dialog.ShowDialog();
			}, delegate(ManualActivationForm form)
			{
				Ui.On(form, delegate
				{
					Ui.Find(form, "textBoxSerialNumber").Text = "TYPED-SERIAL-9";
					((Button)Ui.Find(form, "buttonActivate")).PerformClick();
				});
				Ui.WaitUntil(delegate { return !form.Visible; }, "the form to close");
			});
			Assert.Equal(DialogResult.OK, dialog.DialogResult);
			Assert.Equal("TYPED-SERIAL-9", manager.SerialNumber);
			Assert.False(manager.Validate());
		}
	}
}
