/*
 * Builds the app's single window: a list of videos on the left, and on the right the size,
 * resolution, speed, audio and output settings, with the estimate and the compress button pinned
 * at the bottom. Paths from drag-and-drop or the dialogs go through Agregar, which filters them by
 * extension and removes duplicates, then analyses them on a pool thread with Motor.Analizar and
 * posts each result back with BeginInvoke. Each setting change writes the shared Ajustes instance
 * `aj` and ends in Refrescar, which replans every video with Motor.Planear and redraws the rows
 * and the summary. Iniciar snapshots the settings and runs Motor.Comprimir over a queue on a
 * background thread. The `trabajando` flag locks editing until that thread's final callback, and
 * Motor.Cancelar stops the run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace VideoLite {

  /// <summary>Ventana única de Video Lite. Interfaz en español (México).</summary>
  public class Ventana : Form {
    /// <summary>
    /// Invariant culture so the speed labels always use a dot as the decimal separator, for example
    /// "×0.5", whatever the PC's locale.
    /// </summary>
    static readonly CultureInfo CI = CultureInfo.InvariantCulture;
    /// <summary>
    /// Lowercase extensions with the leading dot, because Agregar compares them against
    /// Path.GetExtension lowered. ElegirVideos builds the dialog filter from the same list.
    /// </summary>
    static readonly string[] Ext = { ".mp4", ".mov", ".mkv", ".avi", ".m4v", ".webm", ".3gp", ".wmv",
                                     ".flv", ".ts", ".mts", ".m2ts", ".mpg", ".mpeg" };

    /// <summary>
    /// Live settings that Motor.Planear and Motor.RecomendarMB read on each refresh. The controls
    /// change it in place, and Iniciar copies it before handing it to the worker thread.
    /// </summary>
    readonly Ajustes aj = new Ajustes();
    /// <summary>
    /// Kept in step with the rows of `lista`: each Item points to its ListViewItem, and that row's
    /// Tag points back to the Item.
    /// </summary>
    readonly List<Item> items = new List<Item>();
    /// <summary>
    /// `auto` means the target size follows Motor.RecomendarMB. Any size the user picks turns it
    /// off and the "Recomendado" chip turns it back on. `trabajando` is true from Iniciar until the
    /// worker thread's final callback.
    /// </summary>
    bool auto = true, trabajando;
    /// <summary>
    /// Guard raised while PonerTam writes `tam` and `barraTam` itself, so their change handlers
    /// don't call PonerTam again as a user change and switch `auto` off.
    /// </summary>
    bool actualizandoTam;
    /// <summary>
    /// Destination folder of the last video compressed without error. The worker thread writes it
    /// and "Abrir carpeta" reads it.
    /// </summary>
    string ultimaCarpeta;

    // Controles de la barra lateral (izquierda): lo que vas a comprimir.
    ListView lista;

    // Lado derecho: cómo y dónde comprimir, y el resultado.
    NumericUpDown tam;
    TrackBar barraTam;
    Label estGrande, estLinea1, estLinea2, estado, avisoFfmpeg;
    Button btnIr, btnCancelar, btnAbrir, btnRecom;
    ProgressBar progreso;
    CheckBox chkFix, chkJunto;
    TextBox txtCarpeta;
    Button btnCarpeta;
    /// <summary>
    /// Built in the order of the presets, so index 0 is always "Original" with Tag 0. Refrescar
    /// relies on this when it falls back.
    /// </summary>
    readonly List<RadioButton> radiosRes = new List<RadioButton>();
    readonly List<RadioButton> radiosVel = new List<RadioButton>();

    // Tipografía: Bahnschrift con respaldo silencioso a Segoe UI.
    Font fBase, fBold, fTitulo, fGrande, fSec, fChico;

    public Ventana() {
      // The heading fonts use Bahnschrift only if that family is installed. Otherwise they use
      // Segoe UI Semibold.
      string familiaTitulos = FontFamily.Families.Any(f => f.Name == "Bahnschrift") ? "Bahnschrift" : "Segoe UI";
      fBase   = new Font("Segoe UI", 10f);
      fBold   = new Font("Segoe UI Semibold", 10f);
      fChico  = new Font("Segoe UI", 9f);
      fSec    = new Font(familiaTitulos == "Bahnschrift" ? "Bahnschrift SemiBold" : "Segoe UI Semibold", 12f);
      fTitulo = new Font(familiaTitulos == "Bahnschrift" ? "Bahnschrift SemiBold" : "Segoe UI Semibold", 18f);
      fGrande = new Font(familiaTitulos == "Bahnschrift" ? "Bahnschrift SemiBold" : "Segoe UI Semibold", 26f);

      Text = "Video Lite · by ZalreMex";
      Font = fBase;
      BackColor = Palette.Background;
      ForeColor = Palette.Ink;
      // Layout was designed at 96 DPI. Dpi scaling resizes it on screens with higher DPI.
      AutoScaleMode = AutoScaleMode.Dpi;
      AutoScaleDimensions = new SizeF(96f, 96f);
      MinimumSize = new Size(760, 560);
      StartPosition = FormStartPosition.CenterScreen;
      Size = new Size(1180, 780);
      // If the executable's icon can't be read, the exception is swallowed and the window keeps
      // the default icon.
      try { Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath); } catch { }

      // Drops are accepted on the form and also on the list, because the list is wired to the same
      // handlers further down.
      AllowDrop = true;
      DragEnter += AlArrastrar; DragDrop += AlSoltar;

      // Four rows: header, ffmpeg notice, body and footer. The body row takes all remaining height
      // and the others size to their content.
      var raiz = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 4,
                                        Padding = new Padding(20, 12, 20, 8), BackColor = Palette.Background };
      raiz.RowStyles.Add(new RowStyle(SizeType.AutoSize));
      raiz.RowStyles.Add(new RowStyle(SizeType.AutoSize));
      raiz.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
      raiz.RowStyles.Add(new RowStyle(SizeType.AutoSize));
      Controls.Add(raiz);

      // Encabezado
      var cabeza = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = new Padding(0, 0, 0, 6) };
      var titulo = new Label { Text = "Video Lite", Font = fTitulo, AutoSize = true, Margin = new Padding(0, 0, 8, 0) };
      var subt = new Label { Text = "by ZalreMex · comprime videos al tamaño que necesitas, en tu PC",
                             ForeColor = Palette.InkTertiary, AutoSize = true, Margin = new Padding(0, 12, 0, 0) };
      cabeza.Controls.Add(titulo); cabeza.Controls.Add(subt);
      raiz.Controls.Add(cabeza, 0, 0);

      // Aviso si no hay ffmpeg (se llena al revisar y se oculta si está).
      avisoFfmpeg = new Label { AutoSize = true, ForeColor = Palette.Ink, BackColor = Palette.AmberSoft,
                                Padding = new Padding(10, 6, 10, 6), Margin = new Padding(0, 0, 0, 8),
                                Visible = false, MaximumSize = new Size(2000, 0) };
      raiz.Controls.Add(avisoFfmpeg, 0, 1);

      // Cuerpo: videos a la izquierda, ajustes a la derecha.
      var cuerpo = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1, Margin = new Padding(0) };
      // The video list gets 58 % of the width and the settings column gets 42 %.
      cuerpo.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 58f));
      cuerpo.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 42f));
      raiz.Controls.Add(cuerpo, 0, 2);
      cuerpo.Controls.Add(ConstruirVideos(), 0, 0);
      cuerpo.Controls.Add(ConstruirAjustes(), 1, 0);

      // Pie
      var pie = new FlowLayoutPanel { AutoSize = true, WrapContents = true, Margin = new Padding(0, 8, 0, 0) };
      pie.Controls.Add(new Label { Text = "v0.1 · gratis, sin anuncios · tus videos no salen de tu PC ·",
                                   ForeColor = Palette.InkTertiary, AutoSize = true, Font = fChico, Margin = new Padding(0, 2, 4, 0) });
      pie.Controls.Add(Enlace("Invítame un café en Ko-fi", "https://ko-fi.com/example"));
      pie.Controls.Add(Enlace("videolite.seltatix.example", "https://videolite.seltatix.example"));
      pie.Controls.Add(Enlace("Licencias", null, (s, e) => MostrarLicencias()));
      raiz.Controls.Add(pie, 0, 3);

      // The initial 25 is written under the guard so ValueChanged doesn't treat it as a user
      // choice. AplicarAuto then sets the real value, which is also 25 while no video is analysed.
      actualizandoTam = true; tam.Value = 25m; actualizandoTam = false;
      AplicarAuto();
      // The ffmpeg lookup waits until the window is shown, so the notice appears in a visible
      // window.
      Shown += (s, e) => RevisarFfmpeg();
      FormClosing += AlCerrar;
      // First pass that draws the empty-list texts and the initial button state.
      Refrescar();
    }

    // ----- Construcción de controles -----

    Control ConstruirVideos() {
      // Title row, button row, and the list, which fills the rest of the height.
      var marco = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 3,
                                         Margin = new Padding(0, 0, 12, 0) };
      marco.RowStyles.Add(new RowStyle(SizeType.AutoSize));
      marco.RowStyles.Add(new RowStyle(SizeType.AutoSize));
      marco.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
      marco.Controls.Add(new Label { Text = "1 · Tus videos", Font = fSec, AutoSize = true, Margin = new Padding(0, 0, 0, 6) }, 0, 0);

      var fila = new FlowLayoutPanel { AutoSize = true, WrapContents = true, Margin = new Padding(0, 0, 0, 6) };
      fila.Controls.Add(Boton("Agregar videos…", false, (s, e) => ElegirVideos()));
      fila.Controls.Add(Boton("Agregar carpeta…", false, (s, e) => ElegirCarpeta()));
      fila.Controls.Add(Boton("Quitar seleccionados", false, (s, e) => QuitarSeleccionados()));
      fila.Controls.Add(Boton("Limpiar lista", false, (s, e) => Limpiar()));
      marco.Controls.Add(fila, 0, 1);

      lista = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, ShowItemToolTips = true,
                             HideSelection = false, BorderStyle = BorderStyle.FixedSingle,
                             BackColor = Palette.Surface, ForeColor = Palette.Ink, AllowDrop = true };
      // These widths only last until the first resize, when AjustarColumnas spreads the width by
      // PesoCol.
      lista.Columns.Add("Video", 220); lista.Columns.Add("Original", 200); lista.Columns.Add("Quedará en", 85);
      lista.Columns.Add("Calidad", 120); lista.Columns.Add("Estado", 160);
      lista.DragEnter += AlArrastrar; lista.DragDrop += AlSoltar;
      // The Delete key does the same as "Quitar seleccionados", including the block while
      // compressing.
      lista.KeyDown += (s, e) => { if (e.KeyCode == Keys.Delete) QuitarSeleccionados(); };
      // Double-click opens Explorer on the compressed file, but only once it exists.
      lista.DoubleClick += (s, e) => AbrirSeleccion();
      lista.Resize += (s, e) => AjustarColumnas();
      marco.Controls.Add(lista, 0, 2);

      var aviso = new Label { Text = "Arrastra tus videos o una carpeta aquí", ForeColor = Palette.InkTertiary, AutoSize = true, BackColor = Palette.Surface };
      // Placeholder label drawn inside the ListView. Its Tag "vacio" is how Refrescar finds it to
      // show it only while the list is empty.
      lista.Controls.Add(aviso); aviso.Location = new Point(16, 40); aviso.Tag = "vacio";
      return marco;
    }

    Control ConstruirAjustes() {
      // Two rows: a scrolling settings area above, and a fixed area below that keeps the estimate
      // and the buttons visible.
      var marco = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 2,
                                         BackColor = Palette.Surface, Margin = new Padding(0), Padding = new Padding(1) };
      marco.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
      marco.RowStyles.Add(new RowStyle(SizeType.AutoSize));
      // TableLayoutPanel has no border of its own, so a 1-pixel line is drawn. Width − 1 and
      // Height − 1 keep it inside the client area.
      marco.Paint += (s, e) => { using (var p = new Pen(Palette.Line)) e.Graphics.DrawRectangle(p, 0, 0, marco.Width - 1, marco.Height - 1); };

      // Arriba: el contenido se desplaza si la ventana está chica.
      var panel = new Panel { Dock = DockStyle.Fill, BackColor = Palette.Surface,
                              Padding = new Padding(16, 12, 16, 4), AutoScroll = true, Margin = new Padding(0) };
      var col = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false,
                                      AutoSize = true, Dock = DockStyle.Top, BackColor = Palette.Surface };
      panel.Controls.Add(col);

      // Abajo: lo que explica cuánto pesará el resultado y el botón de comprimir
      // quedan siempre a la vista, sin importar el alto de la ventana.
      var fijo = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false,
                                       AutoSize = true, Dock = DockStyle.Fill, BackColor = Palette.Surface,
                                       Padding = new Padding(16, 4, 16, 12), Margin = new Padding(0) };
      marco.Controls.Add(panel, 0, 0);
      marco.Controls.Add(fijo, 0, 1);
      // Caps the width of each settings control so AutoSize labels wrap inside the scroll panel
      // and don't widen it. The floor is 200 pixels.
      panel.Resize += (s, e) => {
        foreach (Control ct in col.Controls) ct.MaximumSize = new Size(Math.Max(200, panel.ClientSize.Width - 36), 0);
      };

      col.Controls.Add(new Label { Text = "2 · Ajustes", Font = fSec, AutoSize = true, Margin = new Padding(0, 0, 0, 8) });
      col.Controls.Add(Leyenda("Tamaño final de cada video"));

      var filaTam = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = new Padding(0) };
      // The 0–1000 scale is not MB. HaciaBarra and DesdeBarra map it logarithmically onto 1 …
      // MaxBarra().
      barraTam = new TrackBar { Minimum = 0, Maximum = 1000, TickStyle = TickStyle.None, Width = 220,
                                BackColor = Palette.Surface, Margin = new Padding(0, 4, 8, 0) };
      // Dragging the bar rounds through DesdeBarra to whole MB and counts as a user choice, so it
      // turns `auto` off.
      barraTam.Scroll += (s, e) => { if (!actualizandoTam) PonerTam(DesdeBarra(barraTam.Value), true); };
      // The bounds match the clamp in PonerTam (0.5 to Motor.MaxMB), so the decimal assignment
      // there stays in range.
      tam = new NumericUpDown { DecimalPlaces = 1, Minimum = 0.5m, Maximum = (decimal)Motor.MaxMB, Increment = 1, Width = 90,
                                TextAlign = HorizontalAlignment.Right, Font = fBold, Margin = new Padding(0, 4, 4, 0) };
      tam.ValueChanged += (s, e) => { if (!actualizandoTam) PonerTam((double)tam.Value, true); };
      filaTam.Controls.Add(barraTam); filaTam.Controls.Add(tam);
      filaTam.Controls.Add(new Label { Text = "MB", AutoSize = true, Font = fBold, Margin = new Padding(0, 8, 0, 0) });
      col.Controls.Add(filaTam);

      var chips = new FlowLayoutPanel { AutoSize = true, WrapContents = true, Margin = new Padding(0, 2, 0, 10) };
      // Preset sizes pass delUsuario = true, so they also turn off the recommendation.
      chips.Controls.Add(Chip("10 MB · Discord", (s, e) => PonerTam(10, true)));
      chips.Controls.Add(Chip("25 MB · correo", (s, e) => PonerTam(25, true)));
      chips.Controls.Add(Chip("100 MB", (s, e) => PonerTam(100, true)));
      // Recomendado only turns `auto` back on and recomputes. PonerTam then highlights this chip.
      btnRecom = Chip("Recomendado", (s, e) => { auto = true; AplicarAuto(); });
      chips.Controls.Add(btnRecom);
      col.Controls.Add(chips);

      col.Controls.Add(Leyenda("Calidad (resolución máxima)"));
      var filaRes = new FlowLayoutPanel { AutoSize = true, WrapContents = true, Margin = new Padding(0) };
      foreach (var op in new[] { Tuple.Create("Original", 0), Tuple.Create("1080p", 1080), Tuple.Create("720p", 720),
                                 Tuple.Create("480p", 480), Tuple.Create("360p", 360) }) {
        // Tag holds the maximum height as an int, with 0 meaning keep the source resolution.
        // "Original" starts checked.
        var rb = new RadioButton { Text = op.Item1, Tag = op.Item2, AutoSize = true, Checked = op.Item2 == 0, Margin = new Padding(0, 0, 10, 0) };
        // CheckedChanged fires on both the radio being unchecked and the one being checked, so
        // only the checked one writes aj.Res and replans.
        rb.CheckedChanged += (s, e) => { if (((RadioButton)s).Checked) { aj.Res = (int)((RadioButton)s).Tag; Cambio(); } };
        radiosRes.Add(rb); filaRes.Controls.Add(rb);
      }
      col.Controls.Add(filaRes);
      col.Controls.Add(Ayuda("Bajar la resolución deja más megas para cada cuadro: con poco espacio, 720p se ve mejor que 1080p borroso."));

      col.Controls.Add(Leyenda("Velocidad de reproducción"));
      var filaVel = new FlowLayoutPanel { AutoSize = true, WrapContents = true, Margin = new Padding(0) };
      foreach (double velocidad in new double[] { 0.5, 1, 1.5, 2 }) {
        // Tag is a boxed double, so the handler must unbox it as (double), not as int. ×1 starts
        // checked.
        var rb = new RadioButton { Text = "×" + velocidad.ToString(CI), Tag = velocidad, AutoSize = true,
                                   Checked = velocidad == 1, Margin = new Padding(0, 0, 10, 0) };
        rb.CheckedChanged += (s, e) => { if (((RadioButton)s).Checked) { aj.Speed = (double)((RadioButton)s).Tag; Cambio(); } };
        radiosVel.Add(rb); filaVel.Controls.Add(rb);
      }
      col.Controls.Add(filaVel);
      col.Controls.Add(Ayuda("La voz conserva su tono. A ×2 el video dura la mitad."));

      col.Controls.Add(Leyenda("Audio"));
      chkFix = new CheckBox { Text = "Arreglar audio mudo", Font = fBold, Checked = true, AutoSize = true, Margin = new Padding(0) };
      // This only writes aj.Fix. It doesn't call Cambio, so the estimate isn't recomputed for this
      // toggle.
      chkFix.CheckedChanged += (s, e) => aj.Fix = chkFix.Checked;
      col.Controls.Add(chkFix);
      col.Controls.Add(Ayuda("Corrige grabaciones que se oyen en audífonos pero no en bocinas, laptops o VLC (canales en fase invertida). Solo actúa si detecta el problema."));

      col.Controls.Add(Leyenda("Guardar en"));
      chkJunto = new CheckBox { Text = "Una carpeta «Video Lite» junto a cada original", Checked = true, AutoSize = true, Margin = new Padding(0) };
      var filaCarp = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = new Padding(0, 4, 0, 10) };
      txtCarpeta = new TextBox { Width = 260, Enabled = false,
                                 Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), "Video Lite") };
      btnCarpeta = Boton("Cambiar…", false, (s, e) => ElegirSalida()); btnCarpeta.Enabled = false;
      // The chained assignment enables both the text box and its button only when files are not
      // saved next to each original.
      chkJunto.CheckedChanged += (s, e) => txtCarpeta.Enabled = btnCarpeta.Enabled = !chkJunto.Checked;
      filaCarp.Controls.Add(txtCarpeta); filaCarp.Controls.Add(btnCarpeta);
      col.Controls.Add(chkJunto); col.Controls.Add(filaCarp);

      // ----- Parte de abajo, fija: el resultado y el botón -----
      var sep = new Label { AutoSize = false, Height = 1, Width = 400, BackColor = Palette.Line, Margin = new Padding(0, 0, 0, 8) };
      fijo.Controls.Add(sep);

      estGrande = new Label { Text = "", Font = fGrande, AutoSize = true, Margin = new Padding(0) };
      estLinea1 = new Label { Text = "Agrega un video para ver cuánto pesará.", ForeColor = Palette.InkSecondary, AutoSize = true, Margin = new Padding(0, 2, 0, 0) };
      estLinea2 = new Label { Text = "", ForeColor = Palette.InkSecondary, AutoSize = true, Margin = new Padding(0, 2, 0, 8) };
      fijo.Controls.Add(estGrande); fijo.Controls.Add(estLinea1); fijo.Controls.Add(estLinea2);

      var filaAccion = new FlowLayoutPanel { AutoSize = true, WrapContents = true, Margin = new Padding(0, 0, 0, 6) };
      btnIr = Boton("Comprimir", true, (s, e) => Iniciar());
      btnIr.Font = fSec; btnIr.Padding = new Padding(18, 6, 18, 6);
      btnCancelar = Boton("Cancelar", false, (s, e) => Cancelar()); btnCancelar.Visible = false;
      btnAbrir = Boton("Abrir carpeta", false, (s, e) => AbrirCarpeta()); btnAbrir.Visible = false;
      filaAccion.Controls.Add(btnIr); filaAccion.Controls.Add(btnCancelar); filaAccion.Controls.Add(btnAbrir);
      fijo.Controls.Add(filaAccion);

      // Maximum 1000 lets the worker report progress in thousandths of the whole queue.
      progreso = new ProgressBar { Width = 400, Height = 10, Maximum = 1000, Visible = false, Margin = new Padding(0, 0, 0, 4) };
      estado = new Label { Text = "", ForeColor = Palette.InkSecondary, AutoSize = true, Margin = new Padding(0) };
      fijo.Controls.Add(progreso); fijo.Controls.Add(estado);

      // Keeps the divider, the progress bar and the text lines as wide as the fixed area, at least
      // 200 pixels, so long messages wrap.
      fijo.Resize += (s, e) => {
        int ancho = Math.Max(200, fijo.ClientSize.Width - 32);
        sep.Width = progreso.Width = ancho;
        foreach (Control cajon in new Control[] { estLinea1, estLinea2, estado }) cajon.MaximumSize = new Size(ancho, 0);
      };
      return marco;
    }

    Label Leyenda(string t) { return new Label { Text = t, Font = fBold, AutoSize = true, Margin = new Padding(0, 0, 0, 4) }; }
    Label Ayuda(string t) { return new Label { Text = t, ForeColor = Palette.InkTertiary, Font = fChico, AutoSize = true, Margin = new Padding(0, 2, 0, 10) }; }

    /// <summary>
    /// Flat button. The primary one is filled with the accent colour and white text, and the others
    /// use the background colour with a stronger line.
    /// </summary>
    Button Boton(string t, bool primario, EventHandler click) {
      var b = new Button { Text = t, AutoSize = true, FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand,
                           Margin = new Padding(0, 0, 8, 4), Padding = new Padding(8, 3, 8, 3) };
      b.FlatAppearance.BorderColor = primario ? Palette.Accent : Palette.LineStrong;
      b.BackColor = primario ? Palette.Accent : Palette.Background;
      b.ForeColor = primario ? Color.White : Palette.Ink;
      b.Click += click;
      return b;
    }

    /// <summary>
    /// Smaller variant of Boton for the size presets, with the small font and tighter padding.
    /// </summary>
    Button Chip(string t, EventHandler click) {
      var b = Boton(t, false, click);
      b.Font = fChico; b.Padding = new Padding(6, 1, 6, 1); b.Margin = new Padding(0, 0, 6, 4);
      return b;
    }

    /// <summary>
    /// A URL is opened through Abrir. Any extra handler runs as well, and Licencias passes only the
    /// handler with a null URL.
    /// </summary>
    LinkLabel Enlace(string t, string url, EventHandler click = null) {
      var l = new LinkLabel { Text = t, AutoSize = true, Font = fChico, LinkColor = Palette.AccentText,
                              ActiveLinkColor = Palette.Accent, Margin = new Padding(0, 2, 8, 0) };
      if (url != null) l.LinkClicked += (s, e) => Abrir(url);
      if (click != null) l.LinkClicked += (s, e) => click(s, e);
      return l;
    }

    // ----- Ffmpeg y arrastrar -----

    void RevisarFfmpeg() {
      // Stored on Motor so Agregar, Refrescar and the compression share it. Null means no
      // executable was found.
      Motor.Ffmpeg = Motor.BuscarFfmpeg();
      if (Motor.Ffmpeg == null) {
        // The notice stays up and Comprimir stays disabled, because Refrescar also requires
        // Motor.Ffmpeg to be non-null before enabling it.
        avisoFfmpeg.Text = "No encontré ffmpeg.exe. Ponlo junto a VideoLite.exe (o en una carpeta «ffmpeg» al lado) y vuelve a abrir la app.";
        avisoFfmpeg.Visible = true; btnIr.Enabled = false;
      }
    }

    void AlArrastrar(object s, DragEventArgs e) {
      // Drops are refused while compressing and accepted only as a file list. Agregar also ignores
      // calls while `trabajando` is set.
      e.Effect = !trabajando && e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
    }
    void AlSoltar(object s, DragEventArgs e) {
      // The `as` cast leaves null when the data isn't a string array, and then nothing is added.
      var rutas = e.Data.GetData(DataFormats.FileDrop) as string[]; if (rutas != null) Agregar(rutas);
    }

    void ElegirVideos() {
      // Joining Ext with ";*" after a leading "*" builds the pattern "*.mp4;*.mov;…".
      using (var dlg = new OpenFileDialog {
        Multiselect = true, Title = "Elige tus videos",
        Filter = "Videos|*" + string.Join(";*", Ext) + "|Todos los archivos|*.*"
      }) if (dlg.ShowDialog(this) == DialogResult.OK) Agregar(dlg.FileNames);
    }

    void ElegirCarpeta() {
      // The chosen folder goes to Agregar as one path, and Agregar scans it recursively.
      using (var dlg = new FolderBrowserDialog { Description = "Elige una carpeta: se agregan todos sus videos (incluidas subcarpetas)." })
        if (dlg.ShowDialog(this) == DialogResult.OK) Agregar(new[] { dlg.SelectedPath });
    }

    void ElegirSalida() {
      // The dialog opens at the folder currently shown.
      using (var dlg = new FolderBrowserDialog { Description = "¿Dónde guardo los videos comprimidos?", SelectedPath = txtCarpeta.Text })
        if (dlg.ShowDialog(this) == DialogResult.OK) txtCarpeta.Text = dlg.SelectedPath;
    }

    /// <summary>
    /// Folders are scanned recursively, skipping anything under a "\Video Lite\" folder so earlier
    /// outputs aren't added back. If enumeration throws, that whole folder is skipped.
    /// </summary>
    void Agregar(IEnumerable<string> rutas) {
      if (trabajando) return;
      var nuevos = new List<Item>();
      foreach (string original in rutas) {
        IEnumerable<string> archivos;
        if (Directory.Exists(original)) {
          try { archivos = Directory.EnumerateFiles(original, "*", SearchOption.AllDirectories)
                                    .Where(x => !x.Contains("\\Video Lite\\")).ToList(); }
          catch { continue; }
        } else archivos = new[] { original };
        foreach (string r in archivos) {
          // Unknown extensions and paths that are not existing files are dropped without a
          // message.
          if (!Ext.Contains(Path.GetExtension(r).ToLowerInvariant()) || !File.Exists(r)) continue;
          // Duplicate check ignoring case. Earlier files from the same call are caught too,
          // because each file is added to `items` right away.
          if (items.Any(i => string.Equals(i.Ruta, r, StringComparison.OrdinalIgnoreCase))) continue;
          var it = new Item { Ruta = r, Size = new FileInfo(r).Length };
          // Five texts, one per column. The row shows "analizando…" until its analysis comes back.
          it.ListViewEntry = new ListViewItem(new[] { Path.GetFileName(r), Mb(it.Size), "", "", "analizando…" });
          it.ListViewEntry.Tag = it; it.ListViewEntry.ToolTipText = r;
          items.Add(it); nuevos.Add(it); lista.Items.Add(it.ListViewEntry);
        }
      }
      // The new rows appear immediately, and analysis follows in the background.
      Refrescar();
      // Analysis is queued only when something was added and ffmpeg was found.
      if (nuevos.Count == 0 || Motor.Ffmpeg == null) return;
      // One pool work item analyses the new videos one after another. Each result is posted with
      // BeginInvoke, so Items and controls are only touched on the UI thread.
      ThreadPool.QueueUserWorkItem(_ => {
        foreach (var it in nuevos) {
          InfoVideo info = null;
          // Any exception from Analizar leaves info null, and the row becomes an error.
          try { info = Motor.Analizar(it.Ruta); } catch { }
          BeginInvoke((Action)(() => {
            it.Info = info;
            it.Estado = info == null ? "error" : "listo";
            if (info == null) it.Error = "No parece un video que se pueda leer.";
            // With `auto` on, the recommendation is recomputed with the new video. That path also
            // calls Refrescar, through PonerTam.
            if (auto) AplicarAuto(); else Refrescar();
          }));
        }
      });
    }

    /// <summary>
    /// Works on a copy of the selection, because removing rows from the list changes SelectedItems
    /// during the loop.
    /// </summary>
    void QuitarSeleccionados() {
      if (trabajando) return;
      foreach (ListViewItem sel in lista.SelectedItems.Cast<ListViewItem>().ToList()) {
        items.Remove((Item)sel.Tag); lista.Items.Remove(sel);
      }
      if (auto) AplicarAuto(); else Refrescar();
    }

    void Limpiar() {
      if (trabajando) return;
      // Also hides "Abrir carpeta" and clears the status line from the last run.
      items.Clear(); lista.Items.Clear(); btnAbrir.Visible = false; estado.Text = "";
      if (auto) AplicarAuto(); else Refrescar();
    }

    // ----- Tamaño y recomendación -----

    /// <summary>Tope de la barra: lo más grande entre lo que ya pesan los videos y 10 MB.</summary>
    double MaxBarra() { return Math.Max(10, items.Count > 0 ? Math.Ceiling(items.Max(i => i.Size) / 1e6) : 10); }
    /// <summary>
    /// Position = ln(mb) / ln(max) × 1000. With a top of 100 MB, 10 MB gives ln 10 / ln 100 × 1000
    /// = 500. Sizes below 1 MB sit at 0.
    /// </summary>
    int HaciaBarra(double mb) { return (int)Math.Round(Math.Log(Math.Max(1, mb)) / Math.Log(MaxBarra()) * 1000); }
    /// <summary>
    /// Inverse of HaciaBarra, rounded to whole MB with a minimum of 1. With a top of 100, position
    /// 500 gives e^(0.5 · ln 100) = 10.
    /// </summary>
    double DesdeBarra(int v) { return Math.Max(1, Math.Round(Math.Exp(v / 1000.0 * Math.Log(MaxBarra())))); }

    /// <summary>
    /// Single entry point for changing the target size. It rounds, clamps, syncs both controls,
    /// restyles the chip and refreshes.
    /// </summary>
    void PonerTam(double mb, bool delUsuario) {
      // Below 10 MB the size keeps one decimal, and above that it is whole MB. For example, 7.36
      // becomes 7.4 and 12.6 becomes 13.
      mb = mb < 10 ? Math.Round(mb * 10) / 10 : Math.Round(mb);
      mb = Math.Max(0.5, Math.Min(Motor.MaxMB, mb));
      if (delUsuario) auto = false;
      aj.TargetMB = mb;
      actualizandoTam = true;
      tam.Value = (decimal)mb;
      // Sizes above the bar's top pin it at the end, and the result is clamped to 0–1000. The
      // guard set above keeps tam.ValueChanged from re-entering.
      barraTam.Value = Math.Max(0, Math.Min(1000, HaciaBarra(Math.Min(mb, MaxBarra()))));
      actualizandoTam = false;
      // The Recomendado chip is highlighted in accent colours while `auto` is on.
      btnRecom.BackColor = auto ? Palette.AccentSoft : Palette.Background;
      btnRecom.ForeColor = auto ? Palette.AccentText : Palette.Ink;
      btnRecom.FlatAppearance.BorderColor = auto ? Palette.Accent : Palette.LineStrong;
      Refrescar();
    }

    /// <summary>
    /// Takes the largest recommendation among analysed videos, or 25 MB when none is analysed yet.
    /// It passes delUsuario = false so `auto` stays on.
    /// </summary>
    void AplicarAuto() {
      var listos = items.Where(i => i.Info != null).ToList();
      PonerTam(listos.Count > 0 ? listos.Max(i => Motor.RecomendarMB(i.Info, i.Size, aj)) : 25, false);
    }
    /// <summary>
    /// Called after a resolution or speed change: it recomputes the recommended size when in auto
    /// mode, otherwise it just refreshes.
    /// </summary>
    void Cambio() { if (auto) AplicarAuto(); else Refrescar(); }

    /// <summary>
    /// Takes bytes, not MB. Callers multiply plan estimates by 1e6 first.
    /// </summary>
    static string Mb(double bytes) { return Motor.FormatSize(bytes); }
    /// <summary>
    /// Rounds to whole seconds. For example, 3725 s gives "1 h 02 min", 75 s gives "1 min 15 s" and
    /// 42 s gives "42 s".
    /// </summary>
    static string Dur(double s) {
      int t = (int)Math.Round(s), h = t / 3600, min = t % 3600 / 60, seg = t % 60;
      return h > 0 ? string.Format("{0} h {1:00} min", h, min) : (min > 0 ? string.Format("{0} min {1:00} s", min, seg) : seg + " s");
    }

    /// <summary>Refleja el estado en los controles derechos y en cada fila de la lista.</summary>
    void Refrescar() {
      // Calidad máxima según el lado menor de los videos.
      int topMin = items.Where(i => i.Info != null).Select(i => Math.Min(i.Info.Width, i.Info.Height)).DefaultIfEmpty(int.MaxValue).Max();
      // A preset stays enabled only if it is strictly below the shortest side of every analysed
      // video. For a 720×1280 portrait clip, 720p is disabled and 480p is not. With none analysed,
      // topMin is int.MaxValue and all presets are enabled.
      foreach (var rb in radiosRes) {
        int res = (int)rb.Tag; bool cabe = res == 0 || res < topMin; rb.Enabled = !trabajando && cabe;
        // A checked preset that the videos are too small for falls back to "Original". That radio's
        // CheckedChanged handler then sets aj.Res to 0 and calls Cambio.
        if (!cabe && rb.Checked) radiosRes[0].Checked = true;
      }
      // Speeds are locked while compressing, because the worker uses a copy of the settings.
      foreach (var rb in radiosVel) rb.Enabled = !trabajando;

      // The totals and `listos` count only rows with a plan that fits. `ejemplo` will hold the
      // weakest of those plans.
      double totalAntes = 0, totalDespues = 0; int listos = 0;
      Plan ejemplo = null; bool algunaNoCabe = false;
      // BeginUpdate and EndUpdate batch the row edits into a single repaint.
      lista.BeginUpdate();
      foreach (var it in items) {
        var sub = it.ListViewEntry.SubItems;
        // Once analysed, the Original column shows size, duration, dimensions, and "sin audio"
        // when there is no audio track.
        if (it.Info != null)
          sub[1].Text = Mb(it.Size) + " · " + Dur(it.Info.Duration) + " · " + it.Info.Width + "×" + it.Info.Height + (it.Info.HasAudio ? "" : " · sin audio");
        // Error rows show their message in the danger colour and are never planned.
        if (it.Estado == "error") { sub[4].Text = it.Error; it.ListViewEntry.ForeColor = Palette.Danger; continue; }
        // Rows that are done or being compressed keep the texts the worker wrote.
        if (it.Estado == "hecho" || it.Estado == "trabajando") continue;
        if (it.Info == null) continue;
        // While compressing, the queue keeps the plans it started with.
        if (!trabajando || it.Plan == null) it.Plan = Motor.Planear(it.Info, it.Size, aj);
        // A video that doesn't fit is left out of the totals and of listos. algunaNoCabe records it so
        // the summary can say the size is too small.
        if (it.Plan.TooSmall) { sub[2].Text = "no cabe"; sub[3].Text = "sube el tamaño"; sub[4].Text = ""; algunaNoCabe = true; continue; }
        // Plan estimates are in MB, so they are converted to bytes for Mb.
        sub[2].Text = "≈ " + Mb(it.Plan.EstimatedMegabytes * 1e6); sub[3].Text = Motor.Calidad(it.Plan, out _);
        // Output duration is shown only when the speed isn't ×1.
        sub[4].Text = "por comprimir · sale " + it.Plan.Width + "×" + it.Plan.Height + (aj.Speed != 1 ? ", dura " + Dur(it.Plan.OutDur) : "");
        it.ListViewEntry.ForeColor = Palette.Ink;
        totalAntes += it.Size; totalDespues += it.Plan.EstimatedMegabytes * 1e6; listos++;
        // The plan with the lowest bits per pixel is kept as the worst case. Its quality drives
        // the summary below.
        if (ejemplo == null || it.Plan.BitsPerPixel < ejemplo.BitsPerPixel) ejemplo = it.Plan;
      }
      lista.EndUpdate();
      // Shows the "drag here" placeholder only while there are no items.
      foreach (Control c in lista.Controls) if ((string)c.Tag == "vacio") c.Visible = items.Count == 0;

      // Lo ya comprimido: reemplaza el estimado con el resultado real.
      var hechos = items.Where(i => i.Estado == "hecho" && i.Salida != null && File.Exists(i.Salida)).ToList();
      // Real sizes are shown only when nothing is pending and every non-error item is done with
      // its output file still present.
      if (listos == 0 && hechos.Count > 0 && items.Count(i => i.Estado != "error") == hechos.Count) {
        double bytesAntes = hechos.Sum(i => i.Size), bytesDespues = hechos.Sum(i => new FileInfo(i.Salida).Length);
        estGrande.Text = Mb(bytesDespues) + (hechos.Count > 1 ? " en total" : "");
        // Saving is computed from actual file sizes. For example, 100 MB down to 30 MB shows "70 %
        // menos".
        estLinea1.Text = "Antes: " + Mb(bytesAntes) + " · " + Math.Round((1 - bytesDespues / bytesAntes) * 100) + " % menos";
        estLinea2.Text = "Doble clic en un video para verlo en su carpeta.";
        estLinea2.ForeColor = Palette.InkSecondary;
      } else if (listos == 0) {
        estGrande.Text = "";
        // With no plannable rows, the text says why: the list is empty, a video doesn't fit, or
        // analysis is still running.
        estLinea1.Text = items.Count == 0 ? "Agrega un video para ver cuánto pesará." : (algunaNoCabe ? "El tamaño elegido es demasiado pequeño para estos videos." : "Analizando…");
        estLinea2.Text = "";
      } else {
        // The quality label and level come from the worst plan, so the summary doesn't overstate
        // the batch.
        int nivel; string calidad = Motor.Calidad(ejemplo, out nivel);
        // Percent saved over the fitting videos. Zero or negative is shown as "casi igual".
        int ahorro = (int)Math.Round((1 - totalDespues / totalAntes) * 100);
        estGrande.Text = "≈ " + Mb(totalDespues) + (listos > 1 ? " en total" : "");
        estLinea1.Text = "Antes: " + Mb(totalAntes) + " · " + (ahorro > 0 ? ahorro + " % menos" : "casi igual");
        // The hint to lower resolution appears when the worst plan is under 0.025 bits per pixel
        // and under 0.6 VsSource, unless 360p is already chosen.
        estLinea2.Text = "Calidad esperada: " + calidad + (ejemplo.BitsPerPixel < 0.025 && ejemplo.VsSource < 0.6 && aj.Res != 360
          ? " — baja la resolución para que se vea más nítido." : "");
        // nivel 2 shows the accent colour, 1 shows amber, and anything else shows the danger
        // colour.
        estLinea2.ForeColor = nivel == 2 ? Palette.AccentText : (nivel == 1 ? Palette.Amber : Palette.Danger);
      }

      // Same filter that Iniciar uses for its queue, so the count on the button matches what will
      // be compressed.
      int quedan = items.Count(i => i.Estado == "listo" && i.Plan != null && !i.Plan.TooSmall);
      btnIr.Enabled = !trabajando && quedan > 0 && Motor.Ffmpeg != null;
      btnIr.BackColor = btnIr.Enabled ? Palette.Accent : Palette.Surface2;
      btnIr.ForeColor = btnIr.Enabled ? Color.White : Palette.InkTertiary;
      // Shows the count only when more than one video will be compressed.
      btnIr.Text = trabajando ? "Comprimiendo…" : (quedan > 1 ? "Comprimir " + quedan + " videos" : "Comprimir");
      AjustarColumnas();
    }

    /// <summary>
    /// Relative width of each column, in column order.
    /// </summary>
    static readonly double[] PesoCol = { 2.6, 2.7, 1.2, 1.7, 2.2 };
    /// <summary>
    /// Columns 1–4 get their share of the width. Column 0 takes the remainder, so rounding loss
    /// goes there. With w = 1000 the shares are 259, 115, 163 and 211, which leaves 252 for column
    /// 0. It returns early before the list has a size.
    /// </summary>
    void AjustarColumnas() {
      int w = lista.ClientSize.Width - 4; if (w <= 0) return;
      double suma = PesoCol.Sum();
      for (int i = 1; i < PesoCol.Length; i++) lista.Columns[i].Width = (int)(w * PesoCol[i] / suma);
      lista.Columns[0].Width = w - lista.Columns.Cast<ColumnHeader>().Skip(1).Sum(c => c.Width);
    }

    // ----- Comprimir -----

    void Iniciar() {
      if (trabajando) return;
      // Only analysed videos whose current plan fits are queued, and each keeps the plan computed
      // by the last refresh.
      var cola = items.Where(i => i.Estado == "listo" && i.Plan != null && !i.Plan.TooSmall).ToList();
      if (cola.Count == 0) return;
      // Clears the cancel flag left by any earlier run before the new one starts.
      trabajando = true; Motor.Cancelado = false;
      btnCancelar.Visible = true; btnAbrir.Visible = false; progreso.Visible = true; progreso.Value = 0;
      // Refreshing with `trabajando` set locks radios and editing and keeps the existing plans.
      Refrescar();
      // Settings are copied so later UI changes can't affect the worker thread.
      var ajCopia = new Ajustes { TargetMB = aj.TargetMB, Res = aj.Res, Speed = aj.Speed, Fix = aj.Fix };
      // Control values are read here on the UI thread, before the worker starts.
      bool junto = chkJunto.Checked; string carpeta = txtCarpeta.Text;
      var reloj = Stopwatch.StartNew();
      // A dedicated thread that is marked as background, so it doesn't keep the process alive.
      new Thread(delegate() {
        int hechos = 0;
        int num = 0;
        foreach (var cap in cola) {
          if (Motor.Cancelado) break;
          // Position in the queue, used for overall progress and for the "Video n de m" text.
          int idx = num++;
          double antes = reloj.Elapsed.TotalSeconds;
          BeginInvoke((Action)(() => { cap.Estado = "trabajando"; cap.ListViewEntry.SubItems[4].Text = "empezando…"; cap.ListViewEntry.EnsureVisible(); }));
          // Either a "Video Lite" folder next to this original, or the one shared folder.
          string dest = junto ? Path.Combine(Path.GetDirectoryName(cap.Ruta), "Video Lite") : carpeta;
          try {
            string nota;
            var prog = new Action<double, string>((f, txt) => {
              // Overall fraction = (index + fraction of this video) / queue length. For the second
              // of four videos at half, that is 1.5 / 4 = 0.375. The remaining time is elapsed /
              // fraction − elapsed, for example 30 s / 0.375 − 30 = 50 s. It is shown only after 2
              // %.
              double total = (idx + f) / cola.Count, a = reloj.Elapsed.TotalSeconds;
              string eta = total > 0.02 ? " · faltan ~" + Dur(a / total - a) : "";
              BeginInvoke((Action)(() => {
                cap.ListViewEntry.SubItems[4].Text = txt;
                progreso.Value = Math.Max(0, Math.Min(1000, (int)(total * 1000)));
                estado.Text = "Video " + (idx + 1) + " de " + cola.Count + eta;
              }));
            });
            // Returns the output path and an optional note. It reports progress through `prog` and
            // throws when it fails or is cancelled.
            string salida = Motor.Comprimir(cap.Ruta, cap.Info, cap.Plan, ajCopia, dest, prog, out nota);
            // Reads the real output size here, on the worker thread, before handing it to the UI.
            long tamNuevo = new FileInfo(salida).Length;
            double seg = reloj.Elapsed.TotalSeconds - antes;
            // Both are written from the worker thread. `ultimaCarpeta` only points to folders that
            // received a finished file.
            hechos++; ultimaCarpeta = dest;
            BeginInvoke((Action)(() => {
              cap.Estado = "hecho"; cap.Salida = salida;
              cap.ListViewEntry.SubItems[2].Text = Mb(tamNuevo);
              // A note starting "No cupo" means the file came out larger than the target. Any
              // other note is reported as audio corrected.
              bool cupo = nota == null || !nota.StartsWith("No cupo");
              cap.ListViewEntry.SubItems[4].Text = cupo ? "listo en " + Dur(seg) + (nota != null ? " · audio corregido" : "")
                                             : "no cupo en el tamaño: " + Mb(tamNuevo);
              cap.ListViewEntry.ForeColor = cupo ? Palette.AccentText : Palette.Danger;
              cap.ListViewEntry.ToolTipText = salida + (nota != null ? "\n" + nota : "");
            }));
          } catch (OperationCanceledException) {
            // A cancelled video goes back to "listo", so a later run can queue it again.
            BeginInvoke((Action)(() => { cap.Estado = "listo"; cap.ListViewEntry.SubItems[4].Text = "cancelado"; }));
            break;
          } catch (Exception ex) {
            // Any exception raised after cancellation was requested is shown as a cancellation,
            // not as an error.
            string msg = Motor.Cancelado ? "cancelado" : ex.Message;
            BeginInvoke((Action)(() => {
              cap.Estado = Motor.Cancelado ? "listo" : "error"; cap.Error = msg;
              cap.ListViewEntry.SubItems[4].Text = msg;
              if (!Motor.Cancelado) cap.ListViewEntry.ForeColor = Palette.Danger;
            }));
            if (Motor.Cancelado) break;
          }
        }
        // Final UI reset runs on the UI thread: it unlocks controls, shows the totals and
        // refreshes.
        double totalSeg = reloj.Elapsed.TotalSeconds;
        BeginInvoke((Action)(() => {
          trabajando = false; btnCancelar.Visible = false; progreso.Visible = false;
          // "Abrir carpeta" appears only if at least one video finished.
          btnAbrir.Visible = hechos > 0;
          estado.Text = Motor.Cancelado ? "Cancelado." : ("Listo: " + hechos + " de " + cola.Count + " en " + Dur(totalSeg) + ".");
          Refrescar();
        }));
      }) { IsBackground = true }.Start();
    }

    /// <summary>
    /// Only signals Motor. The worker notices it, ends its loop and resets the UI in its final
    /// callback.
    /// </summary>
    void Cancelar() { if (!trabajando) return; estado.Text = "Cancelando…"; Motor.Cancelar(); }

    /// <summary>
    /// Closing during a run asks first. No keeps the window open, and Yes signals cancel and lets
    /// the close go on.
    /// </summary>
    void AlCerrar(object s, FormClosingEventArgs e) {
      if (!trabajando) return;
      if (MessageBox.Show(this, "Hay una compresión en curso. ¿Cancelarla y salir?", "Video Lite",
                          MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) { e.Cancel = true; return; }
      Motor.Cancelar();
    }

    /// <summary>
    /// Opens the folder of the last finished video, if it still exists.
    /// </summary>
    void AbrirCarpeta() { if (ultimaCarpeta != null && Directory.Exists(ultimaCarpeta)) Abrir(ultimaCarpeta); }
    void AbrirSeleccion() {
      if (lista.SelectedItems.Count == 0) return;
      var it = (Item)lista.SelectedItems[0].Tag;
      // Asks Explorer to open the output's folder with the file selected. The path is quoted for
      // names with spaces.
      if (it.Salida != null && File.Exists(it.Salida)) Process.Start("explorer.exe", "/select,\"" + it.Salida + "\"");
    }
    /// <summary>
    /// Opens a folder or web address with its default handler. Any failure is ignored.
    /// </summary>
    static void Abrir(string destino) { try { Process.Start(destino); } catch { } }
    void MostrarLicencias() {
      // License folder next to the executable. The Yes/No choice is offered only when it exists.
      string carpeta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LICENCIAS");
      var r = MessageBox.Show(this,
        "Video Lite · by ZalreMex — v0.1\n" +
        "Gratis. Código cerrado: ver EULA.txt.\n\n" +
        "ffmpeg.exe es FFmpeg (https://ffmpeg.org) compilado por ZalreMex con x264, dav1d y zlib. " +
        "Es software libre bajo la GPL versión 2 o posterior y es un programa aparte: Video Lite solo lo ejecuta. " +
        "Su código fuente completo se descarga del mismo lugar que Video Lite (VideoLite-0.1-ffmpeg-fuentes.zip).\n\n" +
        "Tus videos se procesan en esta PC y no se envían a ningún servidor.\n\n" +
        "¿Abrir la carpeta de licencias?", "Licencias",
        Directory.Exists(carpeta) ? MessageBoxButtons.YesNo : MessageBoxButtons.OK, MessageBoxIcon.Information);
      // Only reachable when the Yes/No buttons were shown, that is, when the folder exists.
      if (r == DialogResult.Yes) Abrir(carpeta);
    }
  }
}
