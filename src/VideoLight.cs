/*
 * Field-only classes with no logic: InfoVideo holds source stream properties, Plan holds output
 * numbers and flags, and Item ties a file path, size, both objects and its ListView row together.
 */
using System.Drawing;
using System.Windows.Forms;

namespace VideoLite {
  public class InfoVideo {
    public double Duration;
    public int Width, Height;
    public double Fps;
    public bool HasAudio;
    public int AudioChannels;
    public string VCodec, ACodec;
  }

  public class Plan {
    public double OutDur, Fps, BitsPerPixel, VsSource, EstimatedMegabytes;
    public int Width, Height, AudioKbps, VideoKbps;
    public bool Mono, Capped, TooSmall;
    public double TargetB, OverheadB;
    public string Preset;
  }

  class Item {
    /// <summary>
    /// Estado starts as "analizando" on every new Item, while Ruta and the other reference fields
    /// start null.
    /// </summary>
    public string Ruta, Estado = "analizando";
    public long Size;
    public InfoVideo Info;
    public Plan Plan;
    public ListViewItem ListViewEntry;
    public string Salida, Error;
  }
}
