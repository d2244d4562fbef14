/*
 * Runs the built program under mono as a child process, writes two board lines and three tool
 * lines to its standard input, and compares everything it prints.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace DraleRix.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void ProgramPrintsToolChangesFromDriverInput()
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DraleRix.exe"));
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;

            using (Process program = Process.Start(start))
            {
                program.StandardInput.Write(
                    "board 1 SB_MODEL_OTHER 0 0 1920 1080 touch recognition reward\n" +
                    "board 2 SB_MODEL_ED_IFP 1920 0 1920 1080 touch\n" +
                    "tool 1 0 <tool type=\"pen\" color=\"red\"><meta><mode>pen</mode></meta><device><source>pen tray</source></device></tool>\n" +
                    "tool 2 3 <tool type=\"selection\"><meta><mode>finger</mode></meta></tool>\n" +
                    "tool 2 4 <tool type=\"eraser\"><meta><source>software</source></meta></tool>\n");
                // Closing the input makes ReadLine return null so Main leaves its loop; without it
                // ReadToEnd would wait forever.
                program.StandardInput.Close();
                string output = program.StandardOutput.ReadToEnd();
                program.WaitForExit();

                // The pen lifted from the tray on board 1 prints its pen up line only after the
                // extra Selection line, because pen up is queued on the main thread and runs when
                // Main pumps the dispatcher after that event.
                Assert.Equal(
                    "tool change: board 1, pointer 0, Pen for [Pen]\n" +
                    "tool change: board 1, pointer 0, Selection for [Finger, Mouse]\n" +
                    "pen up: board 1, True\n" +
                    "tool change: board 2, pointer 3, Selection for [Finger, Mouse]\n" +
                    "tool change: board 2, pointer 4, Eraser for [Pen, Finger]\n", output);
                Assert.Equal(0, program.ExitCode);
            }
        }
    }
}
