/*
 * Describes one hovedart with its underart, an account range from FromAccount to ToAccount, an
 * active flag, a template name and a kontoplan version. Each value sits in a public field tagged
 * as an XML attribute, and the properties read and write those fields directly. Only
 * kontoplanVersion converts, between the stored int and the KontoplanVersion enum.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using GARRORIO.Common;
using GARRORIO.Interfaces.Info;

namespace GARRORIO.Domain.InfoClasses
{
  [Serializable]
  public class HovedartInfo : IHovedartInfo
  {
    #region Privates

	[XmlAttribute("Title")]
    public string _title;

	[XmlAttribute("HovedartNr")]
    public int _hovedartNr;
   
	[XmlAttribute("UnderartNavn")]
    public string _underartNavn;

	[XmlAttribute("UnderartNr")]
    public int _underartNr;

	[XmlAttribute("FromAccount")]
    public int _fromAccount;

	[XmlAttribute("ToAccount")]
    public int _toAccount;

	/// <summary>
	/// Kept as an int rather than a bool, and no range is enforced on it.
	/// </summary>
	[XmlAttribute("Active")]
    public int _active;

	[XmlAttribute("TemplateName")]
    public string _templateName;

	/// <summary>
	/// Written as 1 or 2 by the kontoplanVersion setter, and 0 until something sets it.
	/// </summary>
	[XmlAttribute("KontoplanVersion")]
	public int _kontoplanVersion;

    #endregion

    #region IHovedartInfo Members

    public string Title
    {
      get
      {
        return _title;
      }
      set
      {
        _title = value;
      }
    }

    public int HovedartNr
    {
      get
      {
        return _hovedartNr;
      }
      set
      {
        _hovedartNr = value;
      }
    }

    public string UnderartNavn
    {
      get
      {
        return _underartNavn;
      }
      set
      {
        _underartNavn = value;
      }
    }

    public int UnderartNr
    {
      get
      {
        return _underartNr;
      }
      set
      {
        _underartNr = value;
      }
    }

    public int FromAccount
    {
      get
      {
        return _fromAccount;
      }
      set
      {
        _fromAccount = value;
      }
    }

    public int ToAccount
    {
      get
      {
        return _toAccount;
      }
      set
      {
        _toAccount = value;
      }
    }

    public int Active
    {
      get
      {
        return _active;
      }
      set
      {
        _active = value;
      }
    }

    /// <summary>
    /// The name of the template containing ruups of akcounts used by this hovedart
    /// </summary>
    public string TemplateName
    {
      get
      {
        return _templateName;
      }
      set
      {
        _templateName = value;
      }
    }

		/// <summary>
		/// The version of the kontoplan used by this hovedart
		/// </summary>
		public KontoplanVersion kontoplanVersion
		{
			get
			{
				// Any stored value other than 1 or 2, including the initial 0, reads as
				// KontoplanVersion2007.
				KontoplanVersion kontoplanVersion = KontoplanVersion.KontoplanVersion2007;
				switch (_kontoplanVersion)
				{
					case 1:
						kontoplanVersion = KontoplanVersion.KontoplanVersion2007;
						break;
					case 2:
						kontoplanVersion = KontoplanVersion.KontoplanVersion2008;
						break;
					default:
						break;
				}

				return kontoplanVersion;
			}
			set
			{
				// Only the two known versions are written, 2007 as 1 and 2008 as 2; any other enum
				// value leaves the stored number unchanged.
				switch (value)
				{
					case KontoplanVersion.KontoplanVersion2007:
						_kontoplanVersion = 1;
						break;
					case KontoplanVersion.KontoplanVersion2008:
						_kontoplanVersion = 2;
						break;
					default:
						break;
				}
			}

		}

    #endregion


  }
}
