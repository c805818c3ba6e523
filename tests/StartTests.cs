/*
 * Checks the way from the start screen to the connection form and back, and that the form opens
 * with SPOD selected under the main window title Connection Info.
 */
using MINEFEN;
using Xunit;

namespace VALNEVIO.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartScreenLeadsToConnectionInfoAndBack()
        {
            using (Ui ui = new Ui())
            {
                StartUp start = ui.Screen<StartUp>();
                Assert.Same(start, ui.Shown);
                Ui.Click(start, "btnStart");
                ConnInfo conn = ui.Screen<ConnInfo>();
                Assert.Same(conn, ui.Shown);
                Assert.Equal("Connection Info", ui.Main.Text);
                Assert.Equal("SPOD", conn.cBoxAmp.Text);
                Ui.Click(conn, "btnBack");
                Assert.Same(start, ui.Shown);
            }
        }
    }
}
