/*
 * Starts the app by running a Ventana window on a single-threaded apartment thread.
 */
using System;
using System.Windows.Forms;

namespace VideoLite {
  static class Program {
    [STAThread]
    static void Main() {
      Application.Run(new Ventana());
    }
  }
}
