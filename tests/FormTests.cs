using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Sproeval.Tests
{
	public class FormTests
	{
		/// <summary>
		/// GetField finds only instance fields, public or not, so a wrong or static name returns
		/// null and GetValue throws.
		/// </summary>
		const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

		static T Field<T>(object form, string name)
		{
			return (T)form.GetType().GetField(name, Private).GetValue(form);
		}

		static void Keys(params string[] lines)
		{
			// Each call creates a new empty file before writing to it.
			string path = Path.GetTempFileName();
			File.WriteAllLines(path, lines);
			Environment.SetEnvironmentVariable("SPRO_KEYS", path);
		}

		/// <summary>
		/// Starts a timer that hands each visible open form that matches to found.
		/// </summary>
		static Timer Watch(Func<Form, bool> matches, Action<Form> found)
		{
			// A Windows Forms timer ticks only while this thread pumps messages, which here means
			// inside the modal loops entered by PerformClick.
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				// The list is copied because found may close forms, which changes OpenForms while
				// it is being walked.
				foreach(Form open in Application.OpenForms.Cast<Form>().ToList())
				{
					// found is called on every tick for as long as a match stays visible, so
					// callers close it or stop the timer.
					if(open.Visible && matches(open))
					{
						found(open);
					}
				}
			};
			timer.Start();
			return timer;
		}

		/// <summary>
		/// Clicks a button of an open form; each message box it opens is closed, and its caption
		/// and text are returned.
		/// </summary>
		static List<string> Click(Form form, string button)
		{
			List<string> boxes = new List<string>();
			// The watcher depends on message boxes being forms listed in OpenForms, with that type
			// name and a private msgbox_text field.
			Timer timer = Watch(open => open.GetType().Name == "MessageBoxForm", open =>
			{
				boxes.Add(open.Text + ": " + Field<string>(open, "msgbox_text"));
				open.Close();
			});
			// PerformClick returns only after the handler and any boxes it opened are done, so
			// boxes is complete afterwards.
			Field<Button>(form, button).PerformClick();
			timer.Dispose();
			return boxes;
		}

		/// <summary>
		/// Clicks a button of the main window and runs script on the dialog of type T that it opens.
		/// </summary>
		static void Open<T>(string button, Action<T> script) where T : Form
		{
			// If the dialog is never matched, failure keeps this exception and the test fails
			// below.
			Exception failure = new Exception(typeof(T).Name + " did not open");
			MainForm main = new MainForm();
			main.Show();
			Timer timer = null;
			timer = Watch(open => open is T, open =>
			{
				// Stopped first, so the dialog is not handed to the script again while the script
				// runs nested loops through Click.
				timer.Stop();
				try
				{
					failure = null;
					script((T)open);
				}
				catch(Exception e)
				{
					failure = e;
				}
				// Closing ends ShowDialog, which lets PerformClick at the call below return.
				open.Close();
			});
			Field<Button>(main, button).PerformClick();
			timer.Dispose();
			main.Close();
			if(failure != null)
			{
				throw new Exception("in " + typeof(T).Name, failure);
			}
		}

		static string Text(Form form, string box)
		{
			return Field<Control>(form, box).Text;
		}

		static void Type(Form form, string box, string text)
		{
			Field<Control>(form, box).Text = text;
		}

		[Fact]
		public void IsValidDataTellsEmptyLongNotHexAndValid()
		{
			// Starting from 7 shows that the three refusals leave value unchanged.
			ushort value = 7;
			Assert.Equal(1, MainForm.isValidData("", 4, ref value));
			Assert.Equal(2, MainForm.isValidData("12345", 4, ref value));
			Assert.Equal(3, MainForm.isValidData("12G4", 4, ref value));
			Assert.Equal(7, value);
			Assert.Equal(0, MainForm.isValidData("00aB", 4, ref value));
			Assert.Equal(0xAB, value);
		}

		[Fact]
		public void PasswordsAreStoredAndShownAgain()
		{
			// The static flags keep their values between tests in the same process.
			MainForm.Key_WritePW = MainForm.Key_OWritePW = false;
			Open<Password>("PasswordBtn", form =>
			{
				Type(form, "WP", "1A2B");
				// Blank overwrite passwords are accepted next to a write password and leave
				// Key_OWritePW false.
				Type(form, "OW1", "");
				Type(form, "OW2", "");
				Assert.Empty(Click(form, "OKBtn"));
				Assert.False(form.Visible);
			});
			Assert.Equal(0x1A2B, MainForm.WritePW);
			Assert.True(MainForm.Key_WritePW);
			Assert.False(MainForm.Key_OWritePW);

			Open<Password>("PasswordBtn", form =>
			{
				// The stored value is expected back in lowercase with no leading zeros, so 0x1A2B
				// shows as "1a2b" and 0xC3 as "c3".
				Assert.Equal("1a2b", Text(form, "WP"));
				Type(form, "OW1", "00C3");
				Type(form, "OW2", "FfFf");
				Assert.Empty(Click(form, "OKBtn"));
				Assert.False(form.Visible);
			});
			Assert.Equal(0xC3, MainForm.OverWritePW1);
			Assert.Equal(0xFFFF, MainForm.OverWritePW2);
			Assert.True(MainForm.Key_OWritePW);

			Open<Password>("PasswordBtn", form =>
			{
				Assert.Equal("c3", Text(form, "OW1"));
				Assert.Equal("ffff", Text(form, "OW2"));
			});
		}

		[Fact]
		public void PasswordsRefuseOneOverwritePasswordAlone()
		{
			MainForm.Key_WritePW = MainForm.Key_OWritePW = false;
			Open<Password>("PasswordBtn", form =>
			{
				Type(form, "WP", "1");
				Type(form, "OW1", "2");
				Type(form, "OW2", "");
				Assert.Equal(new[] { "Passwords: Specify OverWrite Passwords to proceed." }, Click(form, "OKBtn"));
				Assert.True(form.Visible);
			});
			Assert.False(MainForm.Key_WritePW);
			Assert.False(MainForm.Key_OWritePW);
		}

		[Fact]
		public void EnumServerListsServersWithFreeLicences()
		{
			// Free licences are limit minus inuse, summed per server in the order of first
			// appearance. beta gives 4-4=0; alpha gives 10-2 plus 3-1, which is 10; gamma gives
			// 1-0=1, because a missing inuse counts as 0.
			Keys("# two servers of 1A2B, one of 7C10",
				"server=beta devid=1A2B limit=4 inuse=4",
				"server=alpha devid=1A2B limit=10 inuse=2",
				"server=alpha devid=7C10 limit=3 inuse=1",
				"server=gamma devid=7C10 limit=1");
			Open<EnumServer>("EnumServerBtn", form =>
			{
				Click(form, "EXECUTEBtn");
				Assert.Equal(new object[] { "License: 0 , Server : beta", "License: 10 , Server : alpha", "License: 1 , Server : gamma" },
					Field<ComboBox>(form, "C_oServers").Items.Cast<object>());
				Assert.Equal("3", Text(form, "E_i_NumServers"));

				// The third choice is expected to skip beta, which has no free licence, and return
				// only alpha with 8.
				Field<ComboBox>(form, "comboBox1").SelectedIndex = 2;
				Type(form, "E_iDevID", "1A2B");
				Click(form, "EXECUTEBtn");
				Assert.Equal(new object[] { "License: 8 , Server : alpha" }, Field<ComboBox>(form, "C_oServers").Items.Cast<object>());
			});
		}

		[Fact]
		public void EnumServerRefusesBadInputAndReportsNoServer()
		{
			Keys("server=alpha devid=1A2B limit=10");
			Open<EnumServer>("EnumServerBtn", form =>
			{
				Type(form, "E_iDevID", "");
				Assert.Equal(new[] { "EnumServer: Specify DeveloperID in input box to proceed." }, Click(form, "EXECUTEBtn"));
				Type(form, "E_iDevID", "FFFF");
				Type(form, "E_i_NumServers", "11");
				Assert.Equal(new[] { "EnumServer: Number of server must be between 1 to 10." }, Click(form, "EXECUTEBtn"));
				Assert.Empty(Field<ComboBox>(form, "C_oServers").Items);

				// With the variable removed, no keys are found, so the library returns
				// SP_UNIT_NOT_FOUND, which is 3.
				Environment.SetEnvironmentVariable("SPRO_KEYS", null);
				Type(form, "E_i_NumServers", "10");
				Assert.Equal(new[] { "EnumServer: EnumServer failed!\n Return code is 3." }, Click(form, "EXECUTEBtn"));
				Assert.Empty(Field<ComboBox>(form, "C_oServers").Items);
			});
		}

		[Fact]
		public void KeyInfoWalksTheKeysOfOneId()
		{
			// Each click of button1 is expected to show the next key of 1A2B, skipping 7C10.
			// caps=5 is expected to show two names and caps=8 one.
			Keys("server=alpha devid=1A2B serial=12abcd caps=5 limit=10 inuse=2 timedout=1 highest=4 wcount=15 owcount=3 form=1",
				"server=alpha devid=7C10 serial=1 form=0",
				"server=beta devid=1A2B serial=FF caps=8 form=2 soft=3 start=2026-03-05 end=2027-12-31");
			Open<KeyInfo>("KeyInfoBtn", form =>
			{
				Assert.Empty(Click(form, "button1"));
				Assert.Equal("1A2B", Text(form, "KeyID"));
				Assert.Equal("12ABCD", Text(form, "tbxSerialNum"));
				Assert.Equal("AES_ALGO\r\nSECURE_TUNNEL\r\n", Text(form, "tbxCap"));
				Assert.Equal(new[] { "10", "2", "1", "4", "15", "3" }, new[] { Text(form, "HardLimit"), Text(form, "LicUse"),
					Text(form, "NumTimeOut"), Text(form, "HighUse"), Text(form, "writePasswordCounter"), Text(form, "OverwritePasswordCounter") });
				Assert.Equal("SP_KEY_FORM_FACTOR_USB", Text(form, "formFactor"));
				Assert.Equal("N/A", Text(form, "SoftwareKeyType"));
				// Line one has no start value, so it is written as year 0 with month and day 0.
				Assert.Equal("N/A", Text(form, "StartDate"));

				Assert.Empty(Click(form, "button1"));
				Assert.Equal("FF", Text(form, "tbxSerialNum"));
				Assert.Equal("DISABLE_DEVICE_SHARING", Text(form, "tbxCap"));
				Assert.Equal("SP_KEY_FORM_FACTOR_SOFT", Text(form, "formFactor"));
				Assert.Equal("SP_EVALUATION_SOFT", Text(form, "SoftwareKeyType"));
				Assert.Equal("2026-03-05  (yyyy - MM - dd)", Text(form, "StartDate"));
				Assert.Equal("2027-12-31  (yyyy - MM - dd)", Text(form, "EndDate"));

				// A third click asks for a key index past the two keys and gets code 3; the fields
				// keep the last key shown.
				Assert.Equal(new[] { "GetKeyInfoEx: GetKeyInfoEx failed!\n Return code is 3." }, Click(form, "button1"));
				Assert.Equal("FF", Text(form, "tbxSerialNum"));
			});
		}
	}
}
