/*
 * Compresses a video file to a target size by driving an external ffmpeg executable and scraping
 * its text output. Analizar turns ffmpeg's stream listing into an InfoVideo, Planear combines that
 * with the user's Ajustes into a Plan of dimensions and bitrates, and Comprimir runs a two-pass
 * libx264 encode, repeating the second pass with a rescaled bitrate while the file is still too
 * big. Every ffmpeg call goes through Ejecutar, which shares the running process with Cancelar
 * under one lock. Ffmpeg must hold a path, for example from BuscarFfmpeg, before any call, and
 * this class never resets Cancelado, so once it is set every later Ejecutar returns -1.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace VideoLite
{
    /// <summary>
    /// User choices for one compression run. Planear reads TargetMB as decimal megabytes, Speed
    /// divides the output duration, and Fix turns on the stereo phase check and its correction.
    /// </summary>
    public class Ajustes
    {
        public int Res = 0; // longitud menor en px; 0 = original
        public double TargetMB = 25;
        /// <summary>
        /// Must be nonzero, since Planear divides by it and Comprimir passes it to atempo and
        /// setpts.
        /// </summary>
        public double Speed = 1.0;
        public bool Fix = true;
    }

    public static class Motor
    {
        public const double MaxMB = 100000;

        // ---- ffmpeg ----
        public static string Ffmpeg;

        /// <summary>
        /// Checks for ffmpeg.exe next to the application and in two fixed subfolders, then in each
        /// PATH entry, split on ';' with quotes stripped; returns null when none is found.
        /// </summary>
        public static string BuscarFfmpeg()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string[] cand = { Path.Combine(baseDir, "ffmpeg.exe"),
                              Path.Combine(baseDir, "ffmpeg", "ffmpeg.exe"),
                              Path.Combine(baseDir, "ffmpeg", "bin", "ffmpeg.exe") };
            foreach (string c in cand) if (File.Exists(c)) return c;
            string path = Environment.GetEnvironmentVariable("PATH") ?? "";
            foreach (string dir in path.Split(';'))
            {
                // Path.Combine throws ArgumentException for a PATH entry with illegal characters;
                // that entry is skipped.
                try
                {
                    string c = Path.Combine(dir.Trim().Trim('"'), "ffmpeg.exe");
                    // Blank entries are skipped, because combining an empty directory would test a
                    // path relative to the current directory.
                    if (dir.Trim().Length > 0 && File.Exists(c)) return c;
                }
                catch (ArgumentException) { }
            }
            return null;
        }

        /// <summary>
        /// Quotes one argument for the Windows command-line rules: backslashes are literal unless
        /// they precede a quote, so n backslashes before a quote become 2n+1. For example, a\"b
        /// becomes "a\\\"b", and an empty string becomes "".
        /// </summary>
        static string Quote(string a)
        {
            // Arguments that are non-empty and contain no space, tab or quote are passed through
            // unchanged.
            if (a.Length > 0 && a.IndexOfAny(new char[] { ' ', '\t', '"' }) < 0) return a;
            var sb = new StringBuilder("\"");
            int bs = 0;
            foreach (char c in a)
            {
                if (c == '\\') { bs++; }
                else if (c == '"') { sb.Append('\\', bs * 2 + 1).Append('"'); bs = 0; }
                else { sb.Append('\\', bs).Append(c); bs = 0; }
            }
            // Trailing backslashes are doubled so they do not escape the closing quote: C:\my dir\
            // becomes "C:\my dir\\".
            sb.Append('\\', bs * 2).Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Guards actual and the check of Cancelado before a start, so a cancel either stops the
        /// start or sees the new process and kills it.
        /// </summary>
        static readonly object candado = new object();
        /// <summary>
        /// The ffmpeg process currently running, or null between runs.
        /// </summary>
        static Process actual;
        /// <summary>
        /// Volatile so that a flag set by Cancelar on another thread is seen by the encoding
        /// thread.
        /// </summary>
        public static volatile bool Cancelado;

        // Ejecuta ffmpeg enviando stderr/stdout por línea. Devuelve el código de salida.
        public static int Ejecutar(IList<string> args, Action<string> err, Action<string> outp)
        {
            // Each argument is quoted separately and joined with spaces into a single command
            // line.
            var psi = new ProcessStartInfo(Ffmpeg);
            var parts = new List<string>();
            foreach (string a in args) parts.Add(Quote(a));
            psi.Arguments = string.Join(" ", parts);
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.RedirectStandardError = true;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardInput = true;
            psi.StandardErrorEncoding = Encoding.UTF8;
            psi.StandardOutputEncoding = Encoding.UTF8;
            using (var p = new Process())
            {
                p.StartInfo = psi;
                // These handlers run on thread-pool threads, so callers' callbacks must do their
                // own locking. A null Data marks the end of the stream and is dropped.
                p.ErrorDataReceived += (s, e) => { if (e.Data != null && err != null) err(e.Data); };
                p.OutputDataReceived += (s, e) => { if (e.Data != null && outp != null) outp(e.Data); };
                // The check and the publishing of actual share the lock with Cancelar; without it,
                // a cancel arriving between the check and Start would leave the process running.
                lock (candado)
                {
                    if (Cancelado) return -1;
                    p.Start(); actual = p;
                }
                p.BeginErrorReadLine();
                p.BeginOutputReadLine();
                // When output is read asynchronously, WaitForExit() also waits for both redirected
                // streams to drain, so all lines have been delivered when it returns.
                p.WaitForExit();
                lock (candado) actual = null;
                return p.ExitCode;
            }
        }

        /// <summary>
        /// Sets the flag and kills any running ffmpeg, ignoring errors such as the process exiting
        /// first. The killed Ejecutar then returns an exit code, so callers check Cancelado after
        /// each call.
        /// </summary>
        public static void Cancelar()
        {
            lock (candado)
            {
                Cancelado = true;
                try { if (actual != null && !actual.HasExited) actual.Kill(); } catch (Exception) { }
            }
        }

        // ---- Analizar ----
        static readonly CultureInfo CI = CultureInfo.InvariantCulture;

        /// <summary>
        /// Parses h:m:s with fractional seconds; for example "01:02:03.50" gives 3600 + 120 + 3.5 =
        /// 3723.5.
        /// </summary>
        static double Hms(string s)
        {
            string[] p = s.Split(':');
            return double.Parse(p[0], CI) * 3600 + double.Parse(p[1], CI) * 60 + double.Parse(p[2], CI);
        }

        /// <summary>
        /// Runs ffmpeg with only an input, ignores its exit code and parses the stderr listing.
        /// Returns null when there is no Duration line, no video stream, or the duration is zero.
        /// </summary>
        public static InfoVideo Analizar(string path)
        {
            var lines = new List<string>();
            Ejecutar(new[] { "-hide_banner", "-i", path },
                     l => { lock (lines) lines.Add(l); }, null);
            string txt = string.Join("\n", lines);
            var dur = Regex.Match(txt, @"Duration: (\d+:\d+:[\d.]+)");
            // Matches only the first video stream line, and its attributes are read from that
            // line.
            var vid = Regex.Match(txt, @"Stream #\d+:\d+.*?: Video: .*");
            if (!dur.Success || !vid.Success) return null;
            var m = new InfoVideo();
            m.Duration = Hms(dur.Groups[1].Value);
            // The size must be 2 to 5 digits on each side, followed by a space, comma or bracket;
            // otherwise 1280x720 is assumed.
            var res = Regex.Match(vid.Value, @", (\d{2,5})x(\d{2,5})[ ,\[]");
            m.Width = res.Success ? int.Parse(res.Groups[1].Value) : 1280;
            m.Height = res.Success ? int.Parse(res.Groups[2].Value) : 720;
            var fps = Regex.Match(vid.Value, @"([\d.]+) fps");
            if (!fps.Success) fps = Regex.Match(vid.Value, @"([\d.]+) tbr");
            // Falls back from fps to tbr and then to 30, and caps the result at 120.
            m.Fps = fps.Success ? Math.Min(double.Parse(fps.Groups[1].Value, CI), 120) : 30;
            m.VCodec = Regex.Match(vid.Value, @"Video: (\w+)").Groups[1].Value;
            var aud = Regex.Match(txt, @"Stream #\d+:\d+.*?: Audio: .*");
            if (aud.Success)
            {
                string a = aud.Value;
                var ch = Regex.Match(a, @"(\d+) channels");
                // An explicit mono or stereo layout wins, then "N channels", and otherwise 2 is
                // assumed.
                m.AudioChannels = a.Contains("mono") ? 1 : a.Contains("stereo") ? 2
                        : ch.Success ? int.Parse(ch.Groups[1].Value) : 2;
                m.ACodec = Regex.Match(a, @"Audio: (\w+)").Groups[1].Value;
            }
            // HasAudio follows AudioChannels, which only the audio branch above sets here.
            m.HasAudio = m.AudioChannels > 0;
            var rot = Regex.Match(txt, @"rotation of (-?[\d.]+) degrees");
            // A rotation of ±90 or 270 degrees swaps width and height, so the plan uses the
            // displayed orientation. For example, -90 % 180 gives -90, whose absolute value is 90,
            // while 180 gives 0 and causes no swap.
            if (rot.Success && Math.Abs((int)Math.Round(double.Parse(rot.Groups[1].Value, CI)) % 180) == 90)
            {
                int tmp = m.Width; m.Width = m.Height; m.Height = tmp;
            }
            if (m.Duration <= 0) return null;
            return m;
        }

        // ---- FaseInvertida ----
        public static bool? FaseInvertida(string path, double dur)
        {
            // Samples from one third of the way in, for the duration clamped to 5 to 30 whole
            // seconds; a 100 s clip gives -ss 33 and -t 30.
            string ss = Math.Max(0, Math.Floor(dur / 3)).ToString(CI);
            string t = Math.Min(30, Math.Max(5, Math.Floor(dur))).ToString(CI);
            // Mixes to mono with the given pan expression, measures it with astats and keeps the
            // last "RMS level dB" line; silence (-inf) becomes -200, and no line or a value that
            // cannot be parsed gives null.
            Func<string, double?> rms = expr =>
            {
                string last = null;
                Ejecutar(new[] { "-hide_banner", "-ss", ss, "-t", t, "-i", path, "-vn",
                    "-af", "pan=mono|c0=" + expr + ",astats=measure_perchannel=0",
                    "-f", "null", "NUL" },
                    l => { if (l.Contains("RMS level dB")) last = l; }, null);
                if (last == null) return null;
                string v = last.Substring(last.LastIndexOf(':') + 1).Trim();
                if (v.Contains("inf")) return -200;
                double d;
                return double.TryParse(v, NumberStyles.Float, CI, out d) ? (double?)d : null;
            };
            // The half-sum keeps what both channels share and the half-difference keeps what they
            // do not.
            double? a = rms("0.5*c0+0.5*c1"), r = rms("0.5*c0-0.5*c1");
            if (a == null || r == null) return null;
            // A sum more than 20 dB below the difference means the channels largely cancel, so one
            // is inverted; a=-60 and r=-20 gives -60 < -40, which is true.
            return a.Value < r.Value - 20;
        }

        // ---- Planear ----
        public static Plan Planear(InfoVideo m, long size, Ajustes a)
        {
            var p = new Plan();
            p.OutDur = m.Duration / a.Speed;
            // Rounds to two decimals and caps at 60, so 29.97 stays and 120 becomes 60; a zero
            // rate falls back to 30.
            p.Fps = Math.Min(Math.Round(m.Fps * 100) / 100, 60);
            if (p.Fps <= 0) p.Fps = 30;
            int W = m.Width, H = m.Height;
            int lmin = Math.Min(W, H);
            // Scales so the shorter side equals Res, rounding each side to an even number:
            // 1920x1080 at Res 720 gives k≈0.667, which yields 1280x720.
            if (a.Res > 0 && lmin > a.Res)
            {
                double k = (double)a.Res / lmin;
                W = ((int)Math.Round(W * k / 2)) * 2;
                H = ((int)Math.Round(H * k / 2)) * 2;
            }
            // Also makes unscaled sizes even, as the yuv420p output needs.
            W -= W % 2; H -= H % 2;
            p.Width = W; p.Height = H;
            // Container overhead is estimated at 12 bytes per video frame plus 47 audio frames per
            // second. At 30 fps with audio over 60 s this is 12·77·60 = 55,440 bytes.
            double overhead = 12 * (p.Fps + (m.HasAudio ? 47 : 0)) * p.OutDur;
            // The total bitrate in kbps that fits the target. With 25 MB over 60 s, (25e6 −
            // 55,440)·8/60/1000 ≈ 3326.
            double total = Math.Max(0, a.TargetMB * 1e6 - overhead) * 8 / p.OutDur / 1000;
            double srcK = size * 8.0 / m.Duration / 1000;
            double areaK = (double)W * H / ((double)m.Width * m.Height);
            // Caps the target at 90% of the source bitrate, reduced by the area ratio when
            // downscaling and raised by the speed, so a generous target does not exceed what the
            // source holds.
            double cap = srcK * Math.Min(1.0, areaK) * a.Speed * 0.9;
            p.Capped = total > cap;
            if (p.Capped) total = cap;
            // The audio bitrate tier depends on the total; below 120 kbps it drops to 40 kbps
            // mono.
            if (m.HasAudio)
            {
                if (total >= 600) p.AudioKbps = 128;
                else if (total >= 250) p.AudioKbps = 96;
                else if (total >= 120) p.AudioKbps = 64;
                else { p.AudioKbps = 40; p.Mono = true; }
            }
            // Video gets 96% of the remainder as a margin against rate overshoot. EstimatedMegabytes divides by
            // 0.96 to count it back.
            int vk = (int)Math.Floor((total - p.AudioKbps) * 0.96);
            p.VideoKbps = vk;
            // The output bitrate compared with the source bitrate adjusted in the same way; it is
            // 0 when size is 0.
            p.VsSource = srcK > 0 ? (vk + p.AudioKbps) / (srcK * Math.Min(1.0, areaK) * a.Speed) : 0;
            p.BitsPerPixel = vk * 1000.0 / (W * H * p.Fps);
            p.EstimatedMegabytes = (vk / 0.96 + p.AudioKbps) * p.OutDur / 8 / 1000 + overhead / 1e6;
            // Uses the slower preset only up to 1280x720 (921,600 pixels).
            p.Preset = (long)W * H <= 921600 ? "slow" : "medium";
            // 16 kbps is the same floor that Comprimir's retry loop stops at.
            p.TooSmall = vk < 16;
            p.TargetB = a.TargetMB * 1e6;
            p.OverheadB = overhead;
            return p;
        }

        // ---- RecomendarMB ----
        public static double RecomendarMB(InfoVideo m, long size, Ajustes a)
        {
            // Estimates a size in MB at 0.08 bits per pixel plus 128 kbps audio, kept between 1
            // and 80% of the source. For example, 1280x720 at 30 fps gives 2211.84 + 128 kbps, so
            // 60 s gives about 17.5, which rounds to 18.
            double w = m.Width, h = m.Height;
            double lmin = Math.Min(w, h);
            if (a.Res > 0 && lmin > a.Res) { double k0 = a.Res / lmin; w *= k0; h *= k0; }
            double fps = Math.Min(m.Fps > 0 ? m.Fps : 30, 60);
            double vk = 0.08 * w * h * fps / 1000;
            double outKb = vk + (m.HasAudio ? 128 : 0);
            double est = outKb * (m.Duration / a.Speed) / 8000;
            return Math.Max(1, Math.Min(Math.Round(est), Math.Max(1, Math.Round(size / 1e6 * 0.8))));
        }

        // ---- Calidad ----
        public static string Calidad(Plan p, out int nivel)
        {
            // Closeness to the source wins first; otherwise bits per pixel picks the label, and
            // nivel comes out as 2, 1 or 0.
            if (p.VsSource >= 0.6) { nivel = 2; return "Parecida al original"; }
            if (p.BitsPerPixel >= 0.08) { nivel = 2; return "Muy buena"; }
            if (p.BitsPerPixel >= 0.045) { nivel = 2; return "Buena"; }
            if (p.BitsPerPixel >= 0.025) { nivel = 1; return "Aceptable"; }
            if (p.BitsPerPixel >= 0.012) { nivel = 0; return "Baja"; }
            nivel = 0; return "Muy baja";
        }

        // ---- FormatSize ----
        public static string FormatSize(double bytes)
        {
            // Uses decimal units: 999,400 gives "999 KB", 1,234,567 gives "1.2 MB" and 150e6 gives
            // "150 MB".
            if (bytes < 1e6) return Math.Round(bytes / 1000).ToString(CI) + " KB";
            double mb = bytes / 1e6;
            return (mb >= 100 ? Math.Round(mb).ToString(CI) : mb.ToString("0.0", CI)) + " MB";
        }

        // ---- NombreLibre ----
        public static string NombreLibre(string dir, string baseName)
        {
            // Tries name-lite.mp4, then name-lite (2).mp4, (3) and so on, until no existing file
            // has the name.
            string outp = Path.Combine(dir, baseName + "-lite.mp4");
            int i = 2;
            while (File.Exists(outp)) { outp = Path.Combine(dir, baseName + "-lite (" + i + ").mp4"); i++; }
            return outp;
        }

        // ---- Comprimir ----
        public static string Comprimir(string input, InfoVideo m, Plan p, Ajustes a, string outDir,
                                        Action<double, string> progreso, out string nota)
        {
            nota = null;
            Directory.CreateDirectory(outDir);
            // A GUID-named pass log in a shared temp folder keeps concurrent runs from reading
            // each other's statistics.
            string tmp = Path.Combine(Path.GetTempPath(), "VideoLite");
            Directory.CreateDirectory(tmp);
            string passlog = Path.Combine(tmp, "pass-" + Guid.NewGuid().ToString("N"));
            string final = NombreLibre(outDir, Path.GetFileNameWithoutExtension(input));
            // Encodes to a .part.mp4 file and moves it to the final name only on success; the
            // finally block deletes any leftover.
            string work = final + ".part.mp4";
            try
            {
                bool? invert = false; // null = no se pudo analizar; true/false = resultado
                // The phase check runs only for audio with at least 2 channels and only if a fix
                // or a mono downmix is planned, since a downmix of opposite-phase channels largely
                // cancels.
                if (m.HasAudio && m.AudioChannels >= 2 && (a.Fix || p.Mono))
                {
                    progreso(0, "Revisando el audio…");
                    invert = FaseInvertida(input, m.Duration);
                    if (Cancelado) throw new OperationCanceledException();
                }
                bool invertido = invert == true;
                bool mono = p.Mono;
                // Keeps stereo when an inversion was found but Fix is off, or when the check
                // failed.
                if (invertido && !a.Fix || invert == null) mono = false;
                if (invert == null) nota = "No se pudo revisar la fase del audio; se dejó en estéreo.";
                var af = new List<string>();
                // The correction keeps only the left channel, copied to both outputs in stereo.
                if (invertido && a.Fix)
                {
                    af.Add(mono ? "pan=mono|c0=c0" : "pan=stereo|c0=c0|c1=c0");
                    nota = "Se detectó audio con canales invertidos y se corrigió.";
                }
                string v = a.Speed.ToString(CI);
                if (a.Speed != 1) af.Add("atempo=" + v);
                var vf = new List<string>();
                if (a.Speed != 1) vf.Add("setpts=PTS/" + v);
                vf.Add("scale=" + p.Width + ":" + p.Height);
                vf.Add("fps=" + p.Fps.ToString(CI));
                vf.Add("format=yuv420p");
                // Arguments shared by both passes: progress as key=value lines on stdout, the
                // first video stream, metadata stripped, and the shared pass log.
                Func<int, List<string>> baseArgs = vk => new List<string>
                {
                    "-hide_banner", "-nostats", "-progress", "pipe:1", "-i", input,
                    "-map", "0:v:0", "-vf", string.Join(",", vf),
                    "-c:v", "libx264", "-preset", p.Preset, "-profile:v", "high",
                    "-b:v", vk + "k", "-map_metadata", "-1", "-passlogfile", passlog
                };
                var errs = new List<string>();
                // Keeps only the last 200 stderr lines, for the error message.
                Action<string> guardarErr = l => { lock (errs) { errs.Add(l); if (errs.Count > 200) errs.RemoveAt(0); } };
                // Maps out_time_us onto overall progress: pass 1 covers 0 to 0.3 and pass 2 covers
                // 0.3 to 1. Halfway through pass 2, 0.3 + 0.7·0.5 gives 0.65.
                Func<double, double, string, Action<string>> prog = (baseP, wgt, label) =>
                    l =>
                    {
                        if (!l.StartsWith("out_time_us=")) return;
                        long us;
                        if (!long.TryParse(l.Substring(12), out us) || us < 0) return;
                        double frac = Math.Min(1, us / 1e6 / p.OutDur);
                        progreso(baseP + wgt * frac, label + " · " + Math.Round(frac * 100) + " %");
                    };
                var args1 = baseArgs(p.VideoKbps);
                // Pass 1 only writes the statistics log; video goes to the null muxer and audio is
                // skipped.
                args1.AddRange(new[] { "-pass", "1", "-an", "-f", "null", "NUL" });
                progreso(0.01, "Pasada 1 de 2…");
                int rc = Ejecutar(args1, guardarErr, prog(0, 0.3, "Pasada 1 de 2"));
                if (Cancelado) throw new OperationCanceledException();
                if (rc != 0) throw new Exception(UltimoError(errs));
                int vk = p.VideoKbps;
                long size = 0;
                // Repeats pass 2 with the same pass-1 log, stopping once the file fits, after the
                // fourth attempt, or at 16 kbps.
                for (int intento = 1; intento <= 4; intento++)
                {
                    var args2 = baseArgs(vk);
                    args2.AddRange(new[] { "-pass", "2" });
                    if (m.HasAudio)
                    {
                        args2.AddRange(new[] { "-map", "0:a:0", "-c:a", "aac", "-b:a", p.AudioKbps + "k" });
                        if (mono) args2.AddRange(new[] { "-ac", "1" });
                        if (af.Count > 0) args2.AddRange(new[] { "-af", string.Join(",", af) });
                    }
                    args2.AddRange(new[] { "-movflags", "+faststart", "-y", work });
                    rc = Ejecutar(args2, guardarErr, prog(0.3, 0.7, intento == 1 ? "Pasada 2 de 2"
                                                              : "Ajustando el tamaño (intento " + intento + ")"));
                    if (Cancelado) throw new OperationCanceledException();
                    if (rc != 0) throw new Exception(UltimoError(errs));
                    size = new FileInfo(work).Length;
                    if (size <= p.TargetB || intento == 4 || vk <= 16) break;
                    // Non-video bytes are the audio at the planned rate plus 3% (kbps·125 gives
                    // bytes per second), plus the overhead estimate.
                    double nonVideo = p.AudioKbps * 1.03 * p.OutDur * 125 + p.OverheadB;
                    double measuredVideo = Math.Max(1, size - nonVideo);
                    double wantedVideo = Math.Max(1, p.TargetB * 0.98 - nonVideo);
                    // Scales the bitrate by wanted over measured video bytes, aiming 2% under
                    // target. With vk 3000, a 25 MB target, 1 MB non-video and a 27 MB file:
                    // 3000·23.5/26 ≈ 2711.
                    vk = Math.Max(16, (int)Math.Floor(vk * wantedVideo / measuredVideo));
                }
                // A file still over target is kept, but the note says so, ahead of any audio note.
                if (size > p.TargetB)
                    nota = "No cupo en " + FormatSize(p.TargetB) + ": quedó en " + FormatSize(size)
                           + ". Baja la resolución o sube el tamaño." + (nota != null ? " " + nota : "");
                File.Move(work, final);
                return final;
            }
            finally
            {
                // Cleanup runs on success, failure and cancellation alike, and ignores delete
                // errors; the pass-log names follow x264's -0.log pattern.
                try { if (File.Exists(work)) File.Delete(work); } catch (Exception) { }
                foreach (string log in new[] { passlog + "-0.log", passlog + "-0.log.mbtree",
                         passlog + "-0.log.temp", passlog + "-0.log.mbtree.temp" })
                {
                    try { if (File.Exists(log)) File.Delete(log); } catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Keeps the last two buffered stderr lines that contain an error keyword and puts them in
        /// the message.
        /// </summary>
        static string UltimoError(List<string> errs)
        {
            var ult = new List<string>();
            lock (errs)
                foreach (string l in errs)
                    if (Regex.IsMatch(l, "error|invalid|failed|cannot|not supported|no such", RegexOptions.IgnoreCase))
                        ult.Add(l.Trim());
            if (ult.Count > 2) ult = ult.GetRange(ult.Count - 2, 2);
            return "FFmpeg no pudo terminar" + (ult.Count > 0 ? ": " + string.Join(" · ", ult) : ".");
        }
    }
}
