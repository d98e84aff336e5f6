/*
 * Builds a window with a docked PropertyGrid and fills it from one XML file, which supplies both
 * the LAYOUT section and the VALUES section. The Program instance is passed in as the converter:
 * ToString turns string ids into display text, and ToPropId turns property names into numeric ids.
 * If filling fails, the form is never shown; an error goes to standard error and the exit code is
 * 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using TalriTia.PropGrid;

namespace PropGridExample
{
  /// <summary>
  /// Opens a form with a PropertyGrid filled from PropGridExample.xml, or from the file given as
  /// the first argument.
  /// </summary>
  public class Program : PropGridXmlLayout.IConverter
  {
    /// <summary>
    /// FREQUENCY is set to 1, so the rest count up from it: GAIN is 2 and TITLE is 7.
    /// </summary>
    private enum PropId : uint { FREQUENCY = 1, GAIN, WAVEFORM, SAMPLES, OFFSET, FILE, TITLE }

    /// <summary>
    /// Keys missing from this table are not errors, because ToString falls back to the id itself.
    /// </summary>
    private static readonly Dictionary<string, string> Strings = new Dictionary<string, string>
    {
      { "CAT_SIGNAL", "Signal" }, { "CAT_OUTPUT", "Output" },
      { "NAME_FREQUENCY", "Frequency" }, { "DESC_FREQUENCY", "Generator frequency" },
      { "NAME_GAIN", "Gain" }, { "DESC_GAIN", "Amplifier gain" },
      { "NAME_WAVEFORM", "Waveform" }, { "DESC_WAVEFORM", "Shape of the signal" },
      { "NAME_BUFFER", "Buffer" }, { "DESC_BUFFER", "Sample buffer settings" },
      { "NAME_SAMPLES", "Samples" }, { "DESC_SAMPLES", "Samples per buffer" },
      { "NAME_OFFSET", "Offset" }, { "DESC_OFFSET", "Offset in samples" },
      { "NAME_FILE", "Output file" }, { "DESC_FILE", "Where the samples are written" },
      { "NAME_TITLE", "Title" }, { "DESC_TITLE", "Title of the run" },
    };

    public string ToString(string sid)
    {
      string text;
      // For example, an unknown id such as "CAT_MISC" is shown unchanged as "CAT_MISC".
      return Strings.TryGetValue(sid, out text) ? text : sid;
    }

    public uint ToPropId(string pid)
    {
      // Enum.Parse is case-sensitive here and throws for a name that is not in PropId; "GAIN"
      // gives 2.
      return (uint)(PropId)Enum.Parse(typeof(PropId), pid);
    }

    /// <summary>
    /// Windows Forms expects its UI thread to run in a single-threaded apartment.
    /// </summary>
    [STAThread]
    public static int Main(string[] args)
    {
      string path = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PropGridExample.xml");
      Form form = new Form { Text = "TalriTia.PropGrid example", Width = 480, Height = 520 };
      PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill };
      form.Controls.Add(grid);
      // The same path is used for the layout and for the values, so one file must hold both
      // sections.
      if (!PropGridXmlLayout.PropGridInitialize(grid, new Program(), path, "LAYOUT", path, "VALUES")) {
        Console.Error.WriteLine("Could not fill the grid from " + path);
        return 1;
      }
      Application.Run(form);
      return 0;
    }
  }
}
