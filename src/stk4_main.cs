using System;
using System.Windows.Forms;

// The start: what the lost WinMain/WndProc did, over System.Windows.Forms.
internal class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
    }
}
