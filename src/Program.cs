/*
 * Runs the Windows Forms message loop with a new main form.
 */
using System;
using System.Windows.Forms;

namespace WinampRemote
{
    static class Program
    {
        [MTAThread]
        static void Main()
        {
            Application.Run(new FormMain());
        }
    }
}
