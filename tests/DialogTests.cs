/*
 * Checks that both burn dialogs take their control texts and titles from lang.ini and carry an
 * icon and a background image. It also checks that READ_VALUE finds an ini value only by exact
 * section and key and takes the first match.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BurnMedia;
using Xunit;

namespace EZBurner.Tests
{
    public class DialogTests
    {
        [Fact]
        public void DialogsOpenWithTheirLangIniTextsIconAndBackground()
        {
            // Drive E has no media, and both dialog runs below share this setup.
            Stand.Machine('E', null);
            DialogRun burn = new DialogRun();
            burn.Then(dialog =>
            {
                Assert.Equal("Burn ISO", dialog.Text);
                string[] names = { "_lblBurner", "_lblSpeed", "_btnBurn", "_ckbEject", "_ckbCloseMedia", "_btnSelectImage", "_btnClose" };
                Assert.Equal(new[] { "Burner:", "Speed:", "Burn", "Eject when finished", "Close media", "Choose...", "Close" },
                    names.Select(name => DialogRun.Find<Control>(dialog, name).Text));
                Assert.Equal(16, dialog.Icon.Width);
                Assert.NotNull(dialog.BackgroundImage);
                DialogRun.Find<Button>(dialog, "_btnClose").PerformClick();
            });
            burn.Run();

            // With no media the copy dialog says so and closes; its title is read meanwhile.
            string title = null;
            DialogRun copy = new DialogRun();
            copy.Answer = text =>
            {
                Form dialog = Application.OpenForms.OfType<FormBurnISOtoDiscCopy>().Single();
                title = dialog.Text;
                Assert.NotNull(dialog.Icon);
                Assert.NotNull(dialog.BackgroundImage);
                return DialogResult.OK;
            };
            // Runs the entry point with /copy for drive E, and the answer above records the title
            // before the box closes.
            copy.Run("/copy", "E");
            Assert.Equal("Burning disc...", title);
        }

        [Theory]
        [InlineData(typeof(FormBurnISOtoDisk))]
        [InlineData(typeof(FormBurnISOtoDiscCopy))]
        public void ReadValueMatchesSectionAndKeyExactlyAndTakesTheFirstMatch(System.Type dialogType)
        {
            // Traced through the file: IDD_A takes "first" from the earlier of the two [English]
            // sections. IDD_C keeps everything after the first "=". Section names are
            // case-sensitive. IDD_D has no "=" and "IDD_E " keeps its space, so both miss and give
            // the default.
            string ini = Path.Combine(Stand.Root, "rules.ini");
            File.WriteAllLines(ini, new[] {
                "[English]", "IDD_A=first", "IDD_C=a=b", "IDD_D", "IDD_E =spaced",
                "[english]", "IDD_B=lower",
                "[English]", "IDD_A=second" });
            DialogRun.OnUiThread(() =>
            {
                // The dialog is created and disposed on the UI thread without ever being shown.
                Form dialog = (Form)System.Activator.CreateInstance(dialogType);
                System.Func<string, string, object> read = (section, key) =>
                    dialogType.GetMethod("READ_VALUE").Invoke(dialog, new object[] { section, key, ini, "-1" });
                Assert.Equal("first", read("English", "IDD_A"));
                Assert.Equal("a=b", read("English", "IDD_C"));
                Assert.Equal("lower", read("english", "IDD_B"));
                Assert.Equal("-1", read("English", "IDD_B"));
                Assert.Equal("-1", read("English", "IDD_D"));
                Assert.Equal("-1", read("English", "IDD_E"));
                Assert.Equal("-1", read("English", "IDD_X"));
                dialog.Dispose();
            });
        }
    }
}
