/*
 * Turns a Settings object and a TestSelection into an XmlDocument for the benchmark runner.
 * BuildBenchmarkXml creates the root benchmark element with a name and a version. AppendSettings
 * then writes one setting element, holding a name and a value, for each option, and AppendSets
 * adds one set for each selected test. Every setting overload goes through AppendChild and then
 * SetText or SetCData, so each value becomes the single child node of its value element. Element
 * order in the output follows call order, because every helper appends at the end of its parent.
 */
using System.Xml;
using System.Globalization;

namespace UiCore.Code
{
  public sealed class BenchmarkXmlBuilder
  {
    public BenchmarkXmlBuilder() {}

    /// <summary>
    /// Builds a fresh document on each call; the builder has no fields, so one instance can build
    /// any number of documents.
    /// </summary>
    public XmlDocument BuildBenchmarkXml(Settings settings, TestSelection selection)
    {
      XmlDocument xml = new XmlDocument();
      // The declaration is appended before the root so that it is the document's first node, as
      // XML requires.
      xml.AppendChild(xml.CreateXmlDeclaration("1.0", "utf-8", null));

      XmlElement benchmark = AppendChild(xml, "benchmark");

      XmlElement name = AppendChild(benchmark, "name");
      SetText(name, Id.Benchmark);

      XmlElement version = AppendChild(benchmark, "version");
      SetText(version, "1.0.0.0");

      // Settings are appended before sets, so the settings element comes before the sets element
      // under benchmark.
      AppendSettings(benchmark, settings, selection);
      AppendSets(benchmark, selection, settings);
      return xml;
    }

    /// <summary>
    /// Public so the same settings block can be written under any parent; it returns the new
    /// settings element after filling it.
    /// </summary>
    public XmlElement AppendSettings(XmlElement parent, Settings settings, TestSelection selection)
    {
      XmlElement settings_element = AppendChild(parent, "settings");

      AppendSetting(settings_element, Id.Edition, settings.Edition, false);
      // Width and Height use the two-argument overload, so each value supplies its own name and
      // text through ISetting instead of an Id constant.
      AppendSetting(settings_element, settings.Resolution.Width);
      AppendSetting(settings_element, settings.Resolution.Height);

      AppendSetting(settings_element, Id.MsaaSampleCount, settings.MsaaSampleCount);
      AppendSetting(settings_element, Id.TextureFilteringMode, settings.TextureFilteringMode, false);
      AppendSetting(settings_element, Id.MaxAFAnisotropy, settings.MaxAFAnisotropy);

      AppendSetting(settings_element, Id.GlobalTessellationFactor, settings.GlobalTessellationFactor);
      AppendSetting(settings_element, Id.MaxTessellationFactor, settings.MaxTessellationFactor);

      AppendSetting(settings_element, Id.MaxShadowMapSize, settings.MaxShadowMapSize);
      AppendSetting(settings_element, Id.ShadowCascadeCount, settings.ShadowCascadeCount);
      AppendSetting(settings_element, Id.SurfaceShadowSampleCount, settings.SurfaceShadowSampleCount);
      AppendSetting(settings_element, Id.VolumetricSampleCount, settings.VolumetricSampleCount);

      AppendSetting(settings_element, Id.AmbientOcclusionDirectionCount, settings.AmbientOcclusionDirectionCount);
      AppendSetting(settings_element, Id.AmbientOcclusionStepCount, settings.AmbientOcclusionStepCount);

      AppendSetting(settings_element, Id.DepthOfFieldQuality, settings.DofQuality);

      AppendSetting(settings_element, Id.EnableFrameOutput, settings.EnableFrameOutput);
      // Only the file name is written as CDATA, so its characters stay literal inside the value
      // element instead of being escaped.
      AppendSetting(settings_element, Id.FrameOutputFileName, settings.FrameOutputFileName, true);
      AppendSetting(settings_element, Id.FrameOutputSequenceBegin, settings.FrameOutputSequenceBegin);
      AppendSetting(settings_element, Id.FrameOutputSequenceEnd, settings.FrameOutputSequenceEnd);
      AppendSetting(settings_element, Id.FrameOutputFixedFps, settings.FixedFps);

      AppendSetting(settings_element, Id.UseRefrast, settings.UseRefrast);

      // Loop is written only when a selection is given and IsSingleTest reports true; otherwise no
      // Loop setting appears at all.
      if (selection != null && selection.IsSingleTest())
      {
        AppendSetting(settings_element, Id.Loop, settings.Loop);
      }

      AppendSetting(settings_element, Id.EnableWindowMode, settings.EnableWindowMode);
      AppendSetting(settings_element, Id.DebugD3D, settings.DebugD3D);

      AppendSetting(settings_element, Id.UseOnlyImmediateContext, settings.UseOnlyImmediateContext);

      AppendSetting(settings_element, Id.EnableDebugLog, settings.EnableDebugLog);

      AppendSetting(settings_element, Id.GpuCount, settings.GpuCount);

      AppendSetting(settings_element, Id.DisableCPUPhysics, settings.DisableCPUPhysics);

      AppendSetting(settings_element, Id.EnableVerticalSync, settings.EnableVerticalSync);
      AppendSetting(settings_element, Id.EnableTripleBuffering, settings.EnableTripleBuffering);

      AppendSetting(settings_element, Id.EnableWireframe, settings.EnableWireframe);
      AppendSetting(settings_element, Id.ColorSaturation, settings.ColorSaturation);

      // These two values are fixed rather than taken from Settings: IpcTimeout is always -1 and
      // EnableOnlineMessaging is always 0, and both are written through the int overload.
      AppendSetting(settings_element, Id.IpcTimeout, -1);
      AppendSetting(settings_element, Id.EnableOnlineMessaging, 0);

      return settings_element;
    }

    /// <summary>
    /// Adds one set for each true flag on the selection, in a fixed order: the demo first, then
    /// game tests 1 to 6. If no flag is set, an empty sets element is still written.
    /// </summary>
    XmlElement AppendSets(XmlElement parent, TestSelection selection, Settings globalSettings)
    {
      XmlElement sets = parent.OwnerDocument.CreateElement("sets");
      parent.AppendChild(sets);

      const string DemoBinary = "3DMark11Demo.exe";
      const string WorkloadBinary1 = "3DMark11Workload1.exe";
      const string WorkloadBinary2 = "3DMark11Workload2.exe";

      if (selection.Demo)
      {
        XmlElement demo = AppendSet(sets, Id.Demo, DemoBinary);
        AppendSetting(demo, Id.ConfigPath, "configs/demo.xml", false);
        // Audio applies only to the demo; game test sets get just a binary and a config path.
        AppendSetting(demo, Id.EnableAudio, globalSettings.EnableDemoAudio);
      }

      if (selection.GameTest1)
      {
        // Game tests 1 to 4 all run WorkloadBinary1, and tests 5 and 6 run WorkloadBinary2; only
        // the config path tells the tests that share a binary apart.
        XmlElement gametest1 = AppendSet(sets, Id.GameTest1, WorkloadBinary1);
        AppendSetting(gametest1, Id.ConfigPath, "configs/gametest_1.xml", false);
      }

      if (selection.GameTest2)
      {
        XmlElement gametest2 = AppendSet(sets, Id.GameTest2, WorkloadBinary1);
        AppendSetting(gametest2, Id.ConfigPath, "configs/gametest_2.xml", false);
      }

      if (selection.GameTest3)
      {
        XmlElement gametest3 = AppendSet(sets, Id.GameTest3, WorkloadBinary1);
        AppendSetting(gametest3, Id.ConfigPath, "configs/gametest_3.xml", false);
      }

      if (selection.GameTest4)
      {
        XmlElement gametest4 = AppendSet(sets, Id.GameTest4, WorkloadBinary1);
        AppendSetting(gametest4, Id.ConfigPath, "configs/gametest_4.xml", false);
      }

      if (selection.GameTest5)
      {
        XmlElement gametest5 = AppendSet(sets, Id.GameTest5, WorkloadBinary2);
        AppendSetting(gametest5, Id.ConfigPath, "configs/gametest_5.xml", false);
      }

      if (selection.GameTest6)
      {
        XmlElement gametest6 = AppendSet(sets, Id.GameTest6, WorkloadBinary2);
        AppendSetting(gametest6, Id.ConfigPath, "configs/gametest_6.xml", false);
      }

      return sets;
    }

    /// <summary>
    /// Used once here, for the root element; the element overload below takes its document from
    /// OwnerDocument, so a new child always belongs to its parent's document.
    /// </summary>
    XmlElement AppendChild(XmlDocument parent, string name)
    {
      XmlElement element = parent.CreateElement(name);
      parent.AppendChild(element);
      return element;
    }

    XmlElement AppendChild(XmlElement parent, string name)
    {
      XmlElement element = parent.OwnerDocument.CreateElement(name);
      parent.AppendChild(element);
      return element;
    }

    /// <summary>
    /// Replaces any existing content with one CDATA node, so calling it twice on the same element
    /// leaves only the second value.
    /// </summary>
    void SetCData(XmlElement element, string cData)
    {
      RemoveChildren(element);
      element.AppendChild(element.OwnerDocument.CreateCDataSection(cData));
    }

    /// <summary>
    /// Replaces any existing content with one text node; the text is escaped when the document is
    /// written.
    /// </summary>
    void SetText(XmlElement element, string text)
    {
      RemoveChildren(element);
      element.AppendChild(element.OwnerDocument.CreateTextNode(text));
    }
    
    void RemoveChildren(XmlNode node)
    {
      // Reads LastChild again after each removal until none is left; on a newly created element
      // the loop runs zero times.
      for (XmlNode child = node.LastChild; child != null; child = node.LastChild)
      {
        node.RemoveChild(child);
      }
    }

    void AppendSetting(XmlElement parent, string name, int value)
    {
      XmlElement setting = AppendChild(parent, "setting");

      XmlElement nameElement = AppendChild(setting, "name");
      SetText(nameElement, name);

      XmlElement valueElement = AppendChild(setting, "value");
      // Formats with the current culture, unlike the float and double overloads below.
      SetText(valueElement, value.ToString());
    }

    void AppendSetting(XmlElement parent, string name, float value)
    {
      XmlElement setting = AppendChild(parent, "setting");

      XmlElement nameElement = AppendChild(setting, "name");
      SetText(nameElement, name);

      XmlElement valueElement = AppendChild(setting, "value");
      // Formatting with en-us fixes the decimal separator as a period, so 0.5 is written as "0.5"
      // whatever the machine's culture is.
      SetText(valueElement, value.ToString(new CultureInfo("en-us")));
    }

    void AppendSetting(XmlElement parent, string name, double value)
    {
      XmlElement setting = AppendChild(parent, "setting");

      XmlElement nameElement = AppendChild(setting, "name");
      SetText(nameElement, name);

      XmlElement valueElement = AppendChild(setting, "value");
      // Follows the same culture rule as the float overload.
      SetText(valueElement, value.ToString(new CultureInfo("en-us")));
    }
    
    void AppendSetting(XmlElement parent, string name, bool value)
    {
      XmlElement setting = AppendChild(parent, "setting");

      XmlElement nameElement = AppendChild(setting, "name");
      SetText(nameElement, name);

      XmlElement valueElement = AppendChild(setting, "value");
      // Booleans are written as 1 or 0, never as True or False.
      SetText(valueElement, value ? "1" : "0");
    }
    
    void AppendSetting(XmlElement parent, string name, string value, bool use_cdata)
    {
      XmlElement setting = AppendChild(parent, "setting");

      XmlElement nameElement = AppendChild(setting, "name");
      SetText(nameElement, name);

      XmlElement valueElement = AppendChild(setting, "value");
      if (use_cdata)
        SetCData(valueElement, value);
      else
        SetText(valueElement, value);
    }
    
    /// <summary>
    /// The setting supplies both its own name and its text, so the caller passes no Id constant.
    /// </summary>
    void AppendSetting(XmlElement parent, ISetting setting)
    {
      XmlElement xml_setting = AppendChild(parent, "setting");

      XmlElement nameElement = AppendChild(xml_setting, "name");
      SetText(nameElement, setting.Name());

      XmlElement valueElement = AppendChild(xml_setting, "value");
      SetText(valueElement, setting.TextValue());
    }

    /// <summary>
    /// Builds set, then workloads, then workload, putting the same name on both the set and the
    /// workload, and records the executable as the Bin setting. It returns the workload's settings
    /// element, not the set, so callers add the config path and other options next to Bin.
    /// </summary>
    XmlElement AppendSet(XmlElement sets, string name, string binary)
    {
      XmlElement set = AppendChild(sets, "set");

      XmlElement nameElement = AppendChild(set, "name");
      SetText(nameElement, name);

      XmlElement workloads = AppendChild(set, "workloads");
      XmlElement workload = AppendChild(workloads, "workload");

      XmlElement workloadNameElement = AppendChild(workload, "name");
      SetText(workloadNameElement, name);

      XmlElement settings = AppendChild(workload, "settings");

      AppendSetting(settings, Id.Bin, binary, false);
      return settings;
    }
  }
}
