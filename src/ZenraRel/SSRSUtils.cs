using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using DorveTix.SSRS;
using GARRORIO.Common;
using GARRORIO.Framework.Classes;

namespace ZenraRel
{
  /// <summary>
  /// PriviLin's arbejde: udruller rapportpakkerne (programpakker af typen "SSRS", zip-filer under
  /// opdateringsmappen) til rapportserveren for hver datamart, som wizardens SSRS-plugin har gemt en
  /// rapportserver for (System_FrontEnd 'SSRS' og System_SSRSInfo). Pr. datamart: rapportmappen, den
  /// delte datakilde "GARRORIO-[datamart]" i undermappen Datakilder, og hver rapport (.rdl) tilpasset
  /// af rdlHelper for sit RDL-navnerum og bundet til datakilden.
  /// </summary>
  public class SSRSUtils : BaseUtility
  {
    #region Fields
    private const string cFrontEnd = "SSRS";
    private const string cDatakildeMappe = "Datakilder";

    private List<SysProgramPakke> RapportPakkeList;
    private SysProgramPakke CurrentProgramPakkerItem;
    private ZenraRel.SQLHelper DMHelper;
    private ReportServiceHelper ReportServer;
    private Hashtable SSRSInfo;
    private string CurrentDatamart;
    // Linjer til StatusText, som BaseUtility.EndUp bygger forfra.
    private StringBuilder UdrulningsTekst = new StringBuilder();
    #endregion

    #region Properties
    public override string ThisProgramName { get { return "PriviLin"; } }

    public override string PluginNavn
    {
      get { return CurrentProgramPakkerItem == null ? string.Empty : CurrentProgramPakkerItem.PluginNavn; }
      protected set { }
    }

    public override string ProgramPakkeNavn
    {
      get { return CurrentProgramPakkerItem == null ? string.Empty : CurrentProgramPakkerItem.ProgramPakkeNavn; }
      protected set { }
    }

    public override string ProgramPakkeType
    {
      get { return "SSRS"; }
      protected set { }
    }

    public override string ProgramPakkeVersion
    {
      get { return CurrentProgramPakkerItem == null ? string.Empty : CurrentProgramPakkerItem.ProgramPakkeVersion; }
      protected set { }
    }

    public override string Folder
    {
      get { return ""; }
      protected set { }
    }

    /// <summary>
    /// EDV-databasen fra argumenterne.
    /// </summary>
    public string DatabaseEDV
    {
      get { return ApplicationArguments == null ? string.Empty : ApplicationArguments.EDVDatabaseName; }
    }

    /// <summary>
    /// De datamarts som har en rapportserver i deres SSRS-opsætning; udfyldes af Setup.
    /// </summary>
    public IEnumerable<string> DatamartWithReportsList { get; private set; }

    /// <summary>
    /// "/Debug:True": LogBatchNr og diagnosefilen også når alt er ok.
    /// </summary>
    public bool verboseMode
    {
      get { return ApplicationArguments != null && ApplicationArguments.DebugMode; }
    }
    #endregion

    public SSRSUtils() : base()
    {
      DatamartWithReportsList = new List<string>();
    }

    #region Public methods
    /// <summary>
    /// Læser argumenterne, forbinder til EDV'en, henter rapportpakkerne og finder de datamarts
    /// der har en rapportserver. 0 er ok, -2 fejl i argumenterne eller forbindelsen, -1 andre fejl.
    /// </summary>
    public override int Setup(string[] args)
    {
      int status = Setup<UtilityArgument>(args);
      if (status != 0)
      {
        return status;
      }
      try
      {
        RapportPakkeList = SQLHelper.GetProgramPakkeList().Where(x => x.ProgramPakkeType == ProgramPakkeType).ToList();
        if (RapportPakkeList.Count == 0)
        {
          WriteMessage(1, "Der er ikke registreret SSRS-ProgramPakker til udrulning.");
        }

        List<string> datamarts = new List<string>();
        foreach (string datamart in DatamartList)
        {
          AabnDatamart(datamart);
          if (!string.IsNullOrEmpty(Vaerdi("cbxSSRSServerURL")))
          {
            datamarts.Add(datamart);
          }
          else
          {
            WriteMessage(1, "Datamart = " + datamart + " har ingen rapportserver; springes over.");
          }
        }
        LukDatamart();
        DatamartWithReportsList = datamarts;
      }
      catch (Exception e)
      {
        status = -1;
        WriteMessage(-1, "FEJL i Setup(): " + e.Message);
        if (e.InnerException != null)
        {
          WriteMessage(-1, "FEJL i Setup().inerEx: " + e.InnerException.ToString());
        }
      }
      return status;
    }

    /// <summary>
    /// Forbinder til datamarten og til dens rapportserver. 1: klar til Run, 0: intet at udrulle,
    /// -1: fejl (f.eks. en rapportserver der ikke kan nås).
    /// </summary>
    public int SetupDatamart(string datamartName)
    {
      int status = 1;
      CurrentProgramPakkerItem = null;
      try
      {
        AabnDatamart(datamartName);
        if (RapportPakkeList == null || RapportPakkeList.Count == 0)
        {
          return 0;
        }

        // Basic-godkendelse som wizardens SSRS-plugin, ellers Windows-godkendelse.
        if (Vaerdi("SSRSAuthentication").ToLower() == "basic")
        {
          ReportServer = new ReportServiceHelper(Vaerdi("SSRSBasicAuthUser"), Vaerdi("SSRSBasicAuthPassword"), Vaerdi("SSRSBasicAuthDomain"));
        }
        else
        {
          ReportServer = new ReportServiceHelper();
        }
        WriteMessage(1, "Datamart = " + datamartName + "; Rapportserver = " + Vaerdi("cbxSSRSServerURL") + "; Rapportmappe = " + RapportMappe);
        ReportServer.Connect(Vaerdi("cbxSSRSServerURL"));
      }
      catch (Exception e)
      {
        status = -1;
        ReportServer = null;
        WriteMessage(-1, "FEJL i SetupDatamart(" + datamartName + "): " + e.Message);
        if (e.InnerException != null)
        {
          WriteMessage(-2, "FEJL i SetupDatamart().inerEx: " + e.InnerException.ToString());
        }
      }
      return status;
    }

    /// <summary>
    /// Udpakker rapportpakkerne og udruller mappen, datakilden og rapporterne til datamartens
    /// rapportserver. 1: rapporter udrullet, 0: ingen rapporter i pakkerne, -1: fejl.
    /// </summary>
    public int Run()
    {
      int status = 0;
      int antal = 0;
      try
      {
        string datakildeMappe = RapportMappe.TrimEnd('/') + "/" + cDatakildeMappe;
        string datakildeNavn = "GARRORIO-" + CurrentDatamart;
        OpretMappe(RapportMappe);
        OpretMappe(datakildeMappe);
        ReportServer.WriteDataSource(datakildeNavn, datakildeMappe, Vaerdi("chbOverwriteExistingDataSource").ToLower() != "false",
          "Datakilde til GARRORIO datamart " + CurrentDatamart, ApplicationArguments.ServerName, CurrentDatamart);
        WriteMessage(2, "Datakilde = " + datakildeMappe + "/" + datakildeNavn);

        Hashtable dimensionsTyper = DMHelper.LoadDimensionTyper();
        foreach (SysProgramPakke pakke in RapportPakkeList)
        {
          CurrentProgramPakkerItem = pakke;
          string udpakMappe = Path.Combine(RootFolder, pakke.UdpakMappe);
          Directory.CreateDirectory(udpakMappe);
          new SSRSFiles().doUnzip(Path.Combine(Path.Combine(RootFolder, pakke.ProgramPakkeMappe), pakke.ProgramPakkeVersionFilNavn), udpakMappe);

          Hashtable dynamiskeDimensioner = new Hashtable();
          dynamiskeDimensioner[pakke.PluginNavn] = DMHelper.LoadRapportDimensioner(pakke.PluginNavn);
          foreach (FileInfo rdlFil in new DirectoryInfo(udpakMappe).GetFiles("*.rdl", SearchOption.AllDirectories).OrderBy(x => x.Name))
          {
            string rapportNavn = Path.GetFileNameWithoutExtension(rdlFil.Name);
            List<string> datakilder;
            byte[] rapport = TilpasRapport(rdlFil, rapportNavn, pakke, dynamiskeDimensioner, dimensionsTyper, datakildeMappe + "/" + datakildeNavn, out datakilder);
            ReportServer.WriteReport(rapport, rapportNavn, RapportMappe, "", "False");
            foreach (string datakilde in datakilder)
            {
              ReportServer.SetDataSourceReference(RapportMappe.TrimEnd('/') + "/" + rapportNavn, datakildeMappe + "/" + datakildeNavn, datakilde);
            }
            WriteMessage(2, "Rapport udrullet: " + RapportMappe.TrimEnd('/') + "/" + rapportNavn);
            antal++;
          }
        }
        CurrentProgramPakkerItem = null;
        if (antal > 0)
        {
          status = 1;
        }
        UdrulningsTekst.AppendLine("Datamart = " + CurrentDatamart + ": " + antal + " rapport(er) udrullet til " + Vaerdi("cbxSSRSServerURL") + " " + RapportMappe);
      }
      catch (Exception e)
      {
        status = -1;
        WriteMessage(-1, "FEJL i Run(): " + e.Message);
        if (e.InnerException != null)
        {
          WriteMessage(-2, "FEJL i Run().inerEx: " + e.InnerException.ToString());
        }
        CurrentProgramPakkerItem = null;
      }
      return status;
    }

    /// <summary>
    /// Lukker forbindelserne og gemmer logrækkerne i EDV'en; StatusText og DebugText bygges, og tekst
    /// der allerede stod i dem bevares. Kaster ikke (Main kalder den i sin finally-blok).
    /// </summary>
    public override int EndUp()
    {
      int retval = 0;
      string tidligereStatus = StatusText.ToString();
      string tidligereDebug = DebugText.ToString();
      CurrentProgramPakkerItem = null;
      try
      {
        LukDatamart();
        if (ApplicationArguments != null && ApplicationArguments.AnyErrors)
        {
          // Ingen forbindelse at afslutte: fejlene og brugen, som UtilityProgram viser dem.
          retval = -2;
          StatusText.AppendLine("FEJL i Setup(): " + ApplicationArguments.Errors);
          StatusText.AppendLine("Anvendelse:");
          StatusText.AppendLine(ThisProgramName + ".exe" + ApplicationArguments.AppArgumentsUsages);
          StatusText.AppendLine("Anvendte parametre:");
          StatusText.AppendLine(ApplicationArguments.SuppliedArgs);
        }
        else
        {
          retval = base.EndUp();
          SQLHelper = null;
        }
      }
      catch (Exception e)
      {
        retval = -1;
        StatusText.AppendLine("FEJL i EndUp(): " + e.Message);
      }
      StatusText.Append(UdrulningsTekst.ToString());
      StatusText.Append(tidligereStatus);
      DebugText.Append(tidligereDebug);
      return retval;
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Rapportmappen på rapportserveren (wizardens FrontEndFolder), ellers "/[datamart]".
    /// </summary>
    private string RapportMappe
    {
      get
      {
        string mappe = Vaerdi("tbxRaportFolder");
        return string.IsNullOrEmpty(mappe) ? "/" + CurrentDatamart : mappe;
      }
    }

    /// <summary>
    /// En værdi fra datamartens SSRS-opsætning, tom hvis den mangler.
    /// </summary>
    private string Vaerdi(string noegle)
    {
      return SSRSInfo != null && SSRSInfo.ContainsKey(noegle) && SSRSInfo[noegle] != null ? SSRSInfo[noegle].ToString() : string.Empty;
    }

    /// <summary>
    /// Forbinder til datamarten og læser dens SSRS-opsætning: rapportserver og -mappe fra
    /// System_FrontEnd ('SSRS'), resten fra System_SSRSInfo (SQLHelper.LoadSSRSConfiguration).
    /// </summary>
    private void AabnDatamart(string datamartName)
    {
      LukDatamart();
      CurrentDatamart = datamartName;
      DMHelper = new ZenraRel.SQLHelper(ApplicationArguments.ServerName, ApplicationArguments.Login, ApplicationArguments.Password, ApplicationArguments.EDVDatabaseName, datamartName);
      SSRSInfo = new Hashtable();
      Hashtable frontEnd = DMHelper.DMExecuteSQL(Functions.AddSQLParameter(TypeMappingDic["DM.SysFrontEndServer.GetList"], "#FrontEnd#", cFrontEnd));
      foreach (DictionaryEntry kvp in frontEnd)
      {
        Hashtable row = (Hashtable)kvp.Value;
        if (row["FrontEndServer"] != null && row["FrontEndServer"].ToString() != "")
        {
          SSRSInfo["FrontEndServer"] = row["FrontEndServer"].ToString();
        }
        if (row["FrontEndFolder"] != null && row["FrontEndFolder"].ToString() != "")
        {
          SSRSInfo["FrontEndFolder"] = row["FrontEndFolder"].ToString();
        }
      }
      DMHelper.LoadSSRSConfiguration(SSRSInfo);
    }

    private void LukDatamart()
    {
      if (DMHelper != null && DMHelper.Server != null)
      {
        DMHelper.Server.Disconnect();
      }
      DMHelper = null;
    }

    /// <summary>
    /// Opretter mappen og de mapper over den, der mangler, på rapportserveren.
    /// </summary>
    private void OpretMappe(string sti)
    {
      string foraelder = "/";
      foreach (string navn in sti.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
      {
        ReportServer.CreateFolder(navn, navn == CurrentDatamart ? "Rapporter til GARRORIO datamart " + CurrentDatamart : "", "False", foraelder);
        foraelder = foraelder.TrimEnd('/') + "/" + navn;
      }
    }

    /// <summary>
    /// Tilpasser en rapport til datamarten: rdlHelper for rapportens RDL-navnerum (2005, 2008, 2010,
    /// 2016) indsætter dynamiske dimensioner, logo og titler, og rapportens datakilder peger på den
    /// delte datakilde.
    /// </summary>
    /// <param name="datakilder">Navnene på rapportens datakilder.</param>
    private byte[] TilpasRapport(FileInfo rdlFil, string rapportNavn, SysProgramPakke pakke, Hashtable dynamiskeDimensioner, Hashtable dimensionsTyper, string datakildeSti, out List<string> datakilder)
    {
      XmlDocument doc = new XmlDocument();
      doc.Load(rdlFil.FullName);

      string logoFil = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logo"), Path.GetFileName(Vaerdi("tbxLogoFilePath").Replace('\\', '/')));
      IrdlHelper helper = rdlHelper.GetHelper(doc, dynamiskeDimensioner, dimensionsTyper, logoFil, "\r\n[mainBlock]\r\n", "", "");
      helper.ReportProgressEvent += delegate (decimal procent) { };
      helper.ReportProgressMessageEvent += delegate (decimal procent, string besked) { WriteMessage(1, rapportNavn + ": " + besked); };
      if (File.Exists(logoFil))
      {
        helper.Logo = File.ReadAllBytes(logoFil);
      }
      // Logoets placering som wizardens SSRS-side viser den (cm + mm).
      helper.LogoTopMargin = Cm("cbxTopMarginCM", "cbxTopMarginMM");
      helper.LogoHeight = Cm("cbxHeightCM", "cbxHeightMM");
      helper.LogoHorizontalMargin = Cm("cbxHorizotalMarginCM", "cbxHorizotalMarginMM");
      helper.LogoPlacement = Vaerdi("cbxHorizontalPlacement");
      helper.LogoPreserveSize = Vaerdi("chbPreserveLogoSize").ToLower() == "true";

      helper.DynamicReplace(new ArrayList { pakke.PluginNavn }, rapportNavn, rapportNavn, pakke.ProgramPakkeVersion, RapportMappe);

      // Datakildereferencen: hver datakilde i rapporten peger på den delte datakilde.
      datakilder = new List<string>();
      XmlNamespaceManager xn = new XmlNamespaceManager(doc.NameTable);
      xn.AddNamespace("nm", doc.DocumentElement.NamespaceURI);
      foreach (XmlElement datakilde in doc.SelectNodes("/nm:Report/nm:DataSources/nm:DataSource", xn))
      {
        datakilder.Add(datakilde.GetAttribute("Name"));
        foreach (XmlNode node in datakilde.SelectNodes("nm:ConnectionProperties|nm:DataSourceReference", xn))
        {
          datakilde.RemoveChild(node);
        }
        XmlElement reference = doc.CreateElement("DataSourceReference", doc.DocumentElement.NamespaceURI);
        reference.InnerText = datakildeSti;
        datakilde.PrependChild(reference);
      }

      using (MemoryStream stream = new MemoryStream())
      {
        doc.Save(stream);
        return stream.ToArray();
      }
    }

    /// <summary>
    /// Centimeter fra opsætningens cm- og mm-felter; et tomt eller ugyldigt felt tæller 0.
    /// </summary>
    private decimal Cm(string cmNoegle, string mmNoegle)
    {
      decimal cm, mm;
      decimal.TryParse(Vaerdi(cmNoegle), NumberStyles.Number, CultureInfo.InvariantCulture, out cm);
      decimal.TryParse(Vaerdi(mmNoegle), NumberStyles.Number, CultureInfo.InvariantCulture, out mm);
      return cm + mm * 0.1m;
    }
    #endregion
  }
}
