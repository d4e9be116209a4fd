/*
 * Drives the Ventana window end to end with the real ffmpeg. Each test makes clips from ffmpeg's
 * lavfi generators in a fresh temp folder and opens the window. It then feeds paths through the
 * window's private Agregar method, clicks buttons by their text and reads private fields back by
 * reflection. Esperar pumps the message loop until the window's background work settles, so the
 * checks see finished state. Motor's static Ffmpeg and Cancelado are reset in both the constructor
 * and Dispose, since a cancelled test leaves Cancelado set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// Motor keeps static state (Ffmpeg, Cancelado), so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VideoLite.Tests {

  /// <summary>One test a job, through the window and Motor with the real ffmpeg.</summary>
  public class Trabajos : IDisposable {
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own folder, named with a
    /// GUID to avoid clashes.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "videolite-prueba-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Set only by Abrir, so it stays null in tests that never open the window; Dispose checks for
    /// that.
    /// </summary>
    Ventana v;

    public Trabajos() {
      Directory.CreateDirectory(dir);
      // Clip runs Motor.Ejecutar before any window exists, so ffmpeg has to be found here first.
      Motor.Ffmpeg = Motor.BuscarFfmpeg();
      Motor.Cancelado = false;
    }

    public void Dispose() {
      if (v != null) v.Dispose();
      // Cancela leaves Cancelado true, and later tests would otherwise see every run refused.
      Motor.Cancelado = false;
      // The recursive delete also removes the "Video Lite" output folder that compressing creates
      // inside dir.
      Directory.Delete(dir, true);
    }

    // ----- Ayudantes -----

    /// <summary>Makes a clip from ffmpeg's lavfi sources, one input each.</summary>
    string Clip(string nombre, params string[] fuentes) {
      string ruta = Path.Combine(dir, nombre);
      var args = new List<string> { "-hide_banner" };
      foreach (string f in fuentes) args.AddRange(new[] { "-f", "lavfi", "-i", f });
      // -shortest ends the file with its shortest input, so a video and a sine source of equal
      // duration give one clip of that length.
      args.AddRange(new[] { "-c:v", "libx264", "-shortest", "-y", ruta });
      // Null callbacks mean no progress is reported; the test expects 0 from a successful run.
      Assert.Equal(0, Motor.Ejecutar(args, null, null));
      return ruta;
    }

    /// <summary>
    /// Waiting for Motor.Ffmpeg lets the window finish locating ffmpeg before a test adds files.
    /// </summary>
    void Abrir() { v = new Ventana(); v.Show(); Esperar(() => Motor.Ffmpeg != null); }

    /// <summary>
    /// Pumps Windows messages every 10 ms so work posted back to the UI thread can run, for at most
    /// two minutes; the final assert turns a timeout into a failure.
    /// </summary>
    static void Esperar(Func<bool> listo) {
      var fin = DateTime.Now.AddMinutes(2);
      do { Application.DoEvents(); Thread.Sleep(10); } while (!listo() && DateTime.Now < fin);
      Assert.True(listo());
    }

    T Campo<T>(string nombre) {
      // Reads a private instance field by name; a wrong name makes GetField return null and the
      // call throw.
      return (T)typeof(Ventana).GetField(nombre, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(v);
    }

    List<Item> Items { get { return Campo<List<Item>>("items"); } }

    /// <summary>Adds paths as a drop does, and waits for the analysis.</summary>
    void Agregar(params string[] rutas) {
      // The paths array is wrapped in an object[] so it reaches Agregar as its single string[]
      // argument.
      typeof(Ventana).GetMethod("Agregar", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(v, new object[] { rutas });
      Esperar(() => Items.All(i => i.Estado != "analizando"));
    }

    static IEnumerable<Control> Controles(Control c) {
      // Flattens the control tree depth first, each control before its children.
      return c.Controls.Cast<Control>().SelectMany(h => new[] { h }.Concat(Controles(h)));
    }

    /// <summary>
    /// Single throws unless exactly one button carries that text.
    /// </summary>
    void Clic(string texto) { Controles(v).OfType<Button>().Single(b => b.Text == texto).PerformClick(); }

    /// <summary>
    /// Waits until the window's trabajando flag clears, which marks the end of the queue.
    /// </summary>
    void Comprimir() { Clic("Comprimir"); Esperar(() => !Campo<bool>("trabajando")); }

    // ----- Trabajos -----

    [Fact]
    public void Arranca() {
      // ffmpeg is expected beside the test binaries.
      Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffmpeg.exe"), Motor.BuscarFfmpeg());
      // Cleared so the wait in Abrir passes only after the window finds ffmpeg itself.
      Motor.Ffmpeg = null;
      Abrir();
      Assert.False(Campo<Label>("avisoFfmpeg").Visible);
      foreach (string t in new[] { "Agregar videos…", "Agregar carpeta…", "Quitar seleccionados", "Limpiar lista",
                                   "10 MB · Discord", "Recomendado", "Comprimir" })
        Assert.Contains(Controles(v), c => c.Text == t);
    }

    [Fact]
    public void AgregaYAnalizaVideos() {
      Clip("con audio.mp4", "testsrc=size=160x120:duration=2", "sine=duration=2");
      Clip("mudo.mp4", "testsrc=size=128x96:duration=3");
      // A text file with a video extension, which analysis must mark as unreadable and colour with
      // Palette.Danger.
      File.WriteAllText(Path.Combine(dir, "falso.mp4"), "no es un video");
      Abrir();
      Agregar(dir);
      var filas = Items.ToDictionary(i => Path.GetFileName(i.Ruta), i => i.ListViewEntry);
      Assert.EndsWith(" · 2 s · 160×120", filas["con audio.mp4"].SubItems[1].Text);
      Assert.EndsWith(" · 3 s · 128×96 · sin audio", filas["mudo.mp4"].SubItems[1].Text);
      Assert.Equal("No parece un video que se pueda leer.", filas["falso.mp4"].SubItems[4].Text);
      Assert.Equal(Palette.Danger, filas["falso.mp4"].ForeColor);
      // Adding the same three paths again must not add rows: the list still holds 3.
      Agregar(Items.Select(i => i.Ruta).ToArray());
      Assert.Equal(3, Campo<ListView>("lista").Items.Count);
    }

    [Fact]
    public void QuitaYLimpia() {
      string a = Clip("a.mp4", "testsrc=size=160x120:duration=1"), b = Clip("b.mp4", "testsrc=size=160x120:duration=1");
      Abrir();
      Agregar(a, b);
      var lista = Campo<ListView>("lista");
      lista.Items[0].Selected = true;
      Clic("Quitar seleccionados");
      Assert.Equal(new[] { b }, Items.Select(i => i.Ruta));
      Assert.Single(lista.Items);
      Clic("Limpiar lista");
      Assert.Empty(Items);
      Assert.Empty(lista.Items);
      Assert.Equal("Agrega un video para ver cuánto pesará.", Campo<Label>("estLinea1").Text);
    }

    [Fact]
    public void EligeElTamaño() {
      string corto = Clip("corto.mp4", "testsrc=size=160x120:duration=2", "sine=duration=2");
      string largo = Clip("largo.mp4", "testsrc=size=32x32:rate=1:duration=80", "sine=duration=80");
      Abrir();
      Agregar(corto, largo);
      var aj = Campo<Ajustes>("aj");
      // A preset sets the target and turns off automatic sizing.
      Clic("10 MB · Discord");
      Assert.Equal(10, aj.TargetMB);
      Assert.False(Campo<bool>("auto"));
      Clic("Recomendado");
      Assert.True(Campo<bool>("auto"));
      // Recommended picks the largest per-item recommendation, so the one target suits every clip.
      Assert.Equal(Items.Max(i => Motor.RecomendarMB(i.Info, i.Size, aj)), aj.TargetMB);
      Assert.Equal((decimal)aj.TargetMB, Campo<NumericUpDown>("tam").Value);
      // Half a megabyte leaves too little for 80 s: that clip is left out of the queue.
      Campo<NumericUpDown>("tam").Value = 0.5m;
      var filas = Items.Select(i => i.ListViewEntry.SubItems).ToList();
      Assert.Equal(Motor.Calidad(Items[0].Plan, out _), filas[0][3].Text);
      // Column 2 of the 80 s clip reads "no cabe", yet the button still says Comprimir because the
      // short clip still fits.
      Assert.Equal("no cabe", filas[1][2].Text);
      Assert.Equal("Comprimir", Campo<Button>("btnIr").Text);
    }

    [Fact]
    public void ResolucionYVelocidad() {
      Abrir();
      Agregar(Clip("ancho.mp4", "testsrc=size=850x480:duration=2"));
      var res = Campo<List<RadioButton>>("radiosRes");
      // For an 850×480 source only the first and fifth resolution choices are enabled.
      Assert.Equal(new[] { true, false, false, false, true }, res.Select(r => r.Enabled));
      res[4].Checked = true;
      Campo<List<RadioButton>>("radiosVel")[3].Checked = true;
      var it = Items[0];
      // Both sides are about three quarters of the source: 480 becomes 360 and 850 becomes 638.
      Assert.Equal(new[] { 638, 360 }, new[] { it.Plan.Width, it.Plan.Height });
      // The fourth speed choice halves the output length, so the 2 s clip lasts 1 s.
      Assert.Equal(it.Info.Duration / 2, it.Plan.OutDur);
      Assert.EndsWith("sale 638×360, dura 1 s", it.ListViewEntry.SubItems[4].Text);
      // Compressing disables the radios, but the chosen resolution still holds.
      Comprimir();
      Assert.True(res[4].Checked);
      var salida = Motor.Analizar(it.Salida);
      Assert.Equal(new[] { 638, 360 }, new[] { salida.Width, salida.Height });
    }

    [Fact]
    public void Comprime() {
      string ruta = Clip("clip.mp4", "testsrc=size=320x240:duration=3", "sine=duration=3");
      // Snapshot of the shared temp folder VideoLite, used to check that compressing leaves no
      // files behind there.
      string pases = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "VideoLite")).FullName;
      var antes = Directory.GetFiles(pases);
      Abrir();
      Agregar(ruta);
      Comprimir();
      var it = Items[0];
      string carpeta = Path.Combine(dir, "Video Lite"), salida = Path.Combine(carpeta, "clip-lite.mp4");
      Assert.Equal(salida, it.Salida);
      // The output goes to a "Video Lite" folder beside the source, gets a "-lite" suffix and must
      // not exceed the plan's byte target.
      Assert.InRange(new FileInfo(salida).Length, 1, it.Plan.TargetB);
      Assert.Equal(new[] { salida }, Directory.GetFiles(carpeta));
      Assert.Equal(antes, Directory.GetFiles(pases));
      // Compressing again into a folder that already holds clip-lite.mp4 picks the name "clip-lite
      // (2).mp4" instead of overwriting.
      Assert.Equal(Path.Combine(carpeta, "clip-lite (2).mp4"),
                   Motor.Comprimir(ruta, it.Info, it.Plan, new Ajustes(), carpeta, (f, t) => { }, out _));

      // A second of 60 fps noise can't be squeezed into 3 KB: the file is kept, with a note.
      string ruido = Clip("ruido.mp4", "testsrc=size=640x480:rate=60:duration=1,noise=alls=100:allf=t");
      var m = Motor.Analizar(ruido);
      // 0.003 MB is the 3 KB shown in the note.
      var aj = new Ajustes { TargetMB = 0.003 };
      string nota;
      Motor.Comprimir(ruido, m, Motor.Planear(m, new FileInfo(ruido).Length, aj), aj, dir, (f, t) => { }, out nota);
      Assert.StartsWith("No cupo en 3 KB: quedó en ", nota);
    }

    [Fact]
    public void ArreglaAudioInvertido() {
      // The left channel is the exact negative of the right, which FaseInvertida must flag; the
      // normal clip uses two different tones and must not be flagged.
      string invertido = Clip("invertido.mp4", "testsrc=size=160x120:duration=3", "aevalsrc=sin(440*2*PI*t)|-sin(440*2*PI*t):d=3");
      string normal = Clip("normal.mp4", "testsrc=size=160x120:duration=3", "aevalsrc=sin(440*2*PI*t)|sin(660*2*PI*t):d=3");
      Assert.False(Motor.FaseInvertida(normal, 3));
      Abrir();
      Agregar(invertido);
      Comprimir();
      var it = Items[0];
      Assert.EndsWith(" · audio corregido", it.ListViewEntry.SubItems[4].Text);
      Assert.EndsWith("\nSe detectó audio con canales invertidos y se corrigió.", it.ListViewEntry.ToolTipText);
      Assert.False(Motor.FaseInvertida(it.Salida, 3));
    }

    [Fact]
    public void Cancela() {
      string ruta = Clip("largo.mp4", "testsrc=size=320x240:duration=10");
      Abrir();
      Agregar(ruta);
      // Cancel is clicked right after start, while the job is still running.
      Clic("Comprimir");
      Clic("Cancelar");
      Esperar(() => !Campo<bool>("trabajando"));
      Assert.Equal("Cancelado.", Campo<Label>("estado").Text);
      Assert.Equal("listo", Items[0].Estado);
      // Cancelado stays set after cancelling, so Ejecutar refuses with -1 and Comprimir throws,
      // until Dispose resets the flag.
      Assert.Equal(-1, Motor.Ejecutar(new[] { "-version" }, null, null));
      Assert.Throws<OperationCanceledException>(
        () => Motor.Comprimir(ruta, Items[0].Info, Items[0].Plan, new Ajustes(), dir, (f, t) => { }, out _));
      // Only the source clip remains: a cancelled run leaves no partial output.
      Assert.Equal(new[] { ruta }, Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
    }
  }
}
