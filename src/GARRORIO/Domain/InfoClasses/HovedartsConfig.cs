using System.Xml.Serialization;
using GARRORIO.Common;
using GARRORIO.Interfaces.Info; 
using System.Collections;
using GARRORIO.Framework;


namespace GARRORIO.Domain.InfoClasses
{
  /// <summary>
  /// Denne klasse indeholder information omkring de hovedarter
  /// der er defineret i systemet samt den txt-fil de korrekte konti for hver hovedart
  /// er defineret i
  /// </summary>
  [XmlRoot("HovedartsConfig", IsNullable=false)]
  public class HovedartsConfig
  {
    /// <summary>
    /// Array form is what XmlSerializer fills from the HovedartInfoList element.
    /// </summary>
    [XmlArray("HovedartInfoList")]
    public HovedartInfo[] HovedartInfoList;

    /// <summary>
    /// Default constructor
    /// </summary>
    public HovedartsConfig()
    {
    }


    public void initTraverseConfig()
    {
    }


		/// <summary>
		/// Returns a new list each call, so changes to it do not touch the array. Gives an empty
		/// list when the XML had no entries.
		/// </summary>
		public ArrayList Hovedarter()
		{
			ArrayList lstReturn = new ArrayList() ; 
			if (HovedartInfoList != null)
			{
				lstReturn.AddRange(ArrayList.Adapter(HovedartInfoList)); 
			}

			return lstReturn;
		}
   
  }

	public class HovedartConfigXMLHelper : ConfigXMLHelper
	{
		#region Privates

		private HovedartsConfig _config;

		#endregion

		public HovedartsConfig HovedartsConfig
		{
			get
			{
				return this._config;
			}
			set
			{
				this._config = value;
			}
		}

		/// <summary>
		/// The file is read while the helper is being constructed, so a read failure surfaces from
		/// this constructor.
		/// </summary>
		public HovedartConfigXMLHelper(string fileName, string filePath, string rootPath) : base (fileName, filePath, rootPath)
		{
			// get the contents of the xml file and store
			this._config = (HovedartsConfig)(base.ReadConfig(typeof(HovedartsConfig), fileName, filePath, rootPath));
			// Called on the deserialized config; this would throw if ReadConfig returned null.
			_config.initTraverseConfig();  
		}
	}
}
