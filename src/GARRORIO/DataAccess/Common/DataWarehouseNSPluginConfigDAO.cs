/*
 * Saves and loads plug-in settings for the NS data warehouse by filling SQL templates from Const
 * and running them through the server's database wrappers. Every query is built by replacing
 * #Name# placeholders with values whose single quotes are doubled, and failures are rethrown as
 * FatalSystemException with a Danish message. Saving writes one row per chosen hovedart to the DM
 * database. Loading reads those rows back and appends new HovedartInfo objects to the same
 * chosen-sources collection. Flags are read and written as single name/value pairs in whichever
 * database is passed in.
 */
using System;
using System.Collections;
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.Domain.InfoClasses;
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces.DataAccess;
using GARRORIO.Interfaces.Info;
using Microsoft.SqlServer.Management.Smo;

namespace GARRORIO.DataAccess.Common
{
    public class DataWarehouseNSPluginConfigDAO : IDataWarehouseTALRENIXPluginConfigDAO, IDataWarehouseConfigDAO
    {
        /// <summary>
        /// Fills a placeholder by plain text replacement. Every occurrence of parameterName is
        /// replaced, after each single quote in the value is doubled, so the value a'b is inserted
        /// as a''b. A null value throws NullReferenceException, which the callers' catch blocks
        /// turn into FatalSystemException.
        /// </summary>
        private string AddSQLParameter(string strSQL, string parameterName, string parameterValue)
        {
            parameterValue = parameterValue.Replace("'", "''");
            strSQL = strSQL.Replace(parameterName, parameterValue);
            return strSQL; 
        }

        /// <summary>
        /// Check version af server
        /// </summary>
        /// <param name="server">Serveren, som der skal tjekkes i mod</param>
        /// <returns>strin med version</returns>
        public string VersionTjek(ISQLServer server)
        {
            throw new NotImplementedException();
        }

        public void SaveNsTableView(ISQLServer sqlServer, ILDVPluginInfo thisPluginInfo, string datamartView, string moduleName)
        {
        }

        public void SaveNsTableViews(ISQLServer sqlServer, ILDVPluginInfo thisPluginInfo)
        {
        }

        public void SaveSpecificPluginInfo(ISQLServer sqlServer, ILDVPluginInfo thisPluginInfo)
        {
            // Both steps share one try block. A failed cast of ChosenDataSetSourcesInfos, a failed
            // row insert or an error from the table views therefore all surface as the same
            // FatalSystemException. Rows that SaveHovedarter wrote before the failure are not
            // removed here.
            try
            {
                // Gem hovedarter
                SaveHovedarter((IChosenDataSetSourcesInfosNS)thisPluginInfo.ChosenDataSetSourcesInfos, sqlServer);

                // Gem valgvisninger
                SaveNsTableViews(sqlServer, thisPluginInfo);

            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke gemme plugin.", ex);
            }
        }

        public ILDVPluginInfo LoadSpecificPluginInfo(ISQLServer sqlServer, ILDVPluginInfo thisPluginInfo)
        {
            // The cast to IChosenDataSetSourcesInfosNS happens outside LoadHovedarter's try block,
            // so an InvalidCastException reaches the caller unwrapped. Loaded entries are appended
            // to the existing Hovedarter list, so loading twice into the same object gives each
            // hovedart twice. The object passed in is the one returned.
            LoadHovedarter(sqlServer, (IChosenDataSetSourcesInfosNS)thisPluginInfo.ChosenDataSetSourcesInfos);
            return thisPluginInfo;
        }

        /// <summary>
        /// Load et flag værdi fra tabellen GARRORIOFlag.
        /// </summary>
        /// <param name="db">Databasen hvor flag tabllen findes.</param>
        /// <param name="flagName">Navnet på flaget</param>
        /// <returns> Værdien som flaget indeholder.</returns>
        public string LoadFlag(ISQLDatabase db, string flagName)
        {
            try
            {
                string sql = Const.SQL_SELECT_FLAG;
                sql = AddSQLParameter(sql, "#Flag#", flagName);
                Hashtable results = db.ExecuteWithResults(sql);

                // The value is read from column Vaerdi of the row stored under key 0. When the
                // query returns no rows the method returns null, so a missing flag is reported as
                // null rather than as an error.
                if (results.Count > 0)
                    return Functions.GetHashTableValueAsString(results[0] as Hashtable, "Vaerdi");
                else
                    return null;
            }
            catch (Exception ex)
            {
                // Kan ikke læse flaget.
                throw new FatalSystemException("Kunne ikke læse flag ved navn '" + flagName + "' i " + db.Name + ".", ex);
            }
        }
        /// <summary>
        /// Gemmer et flag i i tabellen GARRORIOFlag.
        /// </summary>
        /// <param name="db">Databasen hvor flag tabllen findes.</param>
        /// <param name="flagName">Navnet på flaget</param>
        /// <param name="flagValue">Den værdi som flaget skal indeholde.</param>
        public void SaveFlag(ISQLDatabase db, string flagName, string flagValue)
        {
            try
            {
                string sql = Const.SQL_UPDATE_FLAG;

                // The name and the value fill the update template, and a null for either throws
                // inside AddSQLParameter. That is then reported as a failure to save the flag.
                sql = AddSQLParameter(sql, "#Flag#", flagName);
                sql = AddSQLParameter(sql, "#Vaerdi#", flagValue);
                db.ExecuteImmediate(sql);
            }
            catch (Exception ex)
            {
                // Kan ikke gemme flaget.
                throw new FatalSystemException("Kunne ikke gemmme flag ved navn '" + flagName + "' i " + db.Name + ".", ex);
            }
        }

        /// <summary>
        /// Gemmer hovedarter i databasen.
        /// </summary>
        /// <param name="chosenDataSetSourceInfoNS">Valgte informationer til databasesættet</param>
        /// <param name="sqlServer">Selve SQL serveren</param>
        private void SaveHovedarter(IChosenDataSetSourcesInfosNS chosenDataSetSourceInfoNS, ISQLServer sqlServer)
        {
            try
            {
                // One statement is built and executed per hovedart, with numbers written in their
                // ToString form, so HovedartNr 3 appears as the text 3. The first failing
                // statement ends the loop, and rows already executed stay saved.
                foreach (IHovedartInfo hovedartInfo in chosenDataSetSourceInfoNS.Hovedarter)
                {
                    string sql = Const.SQL_DM_GEM_NS_HOVEDARTER_KONFIG;

                    sql = AddSQLParameter(sql, "#HovedArtNavn#", hovedartInfo.Title);
                    sql = AddSQLParameter(sql, "#HovedArtNr#", hovedartInfo.HovedartNr.ToString());
                    sql = AddSQLParameter(sql, "#UnderArtNr#", hovedartInfo.UnderartNr.ToString());
                    sql = AddSQLParameter(sql, "#UnderArtNavn#", hovedartInfo.UnderartNavn.ToString());
                    sql = AddSQLParameter(sql, "#FraKonto#", hovedartInfo.FromAccount.ToString());
                    sql = AddSQLParameter(sql, "#TilKonto#", hovedartInfo.ToAccount.ToString());
                    // Active is written with ToString. LoadHovedarter reads it back from ErAktiv
                    // as an integer, so a stored 1 comes back as 1.
                    sql = AddSQLParameter(sql, "#ErAktiv#", hovedartInfo.Active.ToString());
                    sql = AddSQLParameter(sql, "#TemplateNavn#", hovedartInfo.TemplateName);
                    // The version's number, "1" for v1 and "2" for v2 (the enum has several names
                    // per value, so its name is not used). LoadHovedarter reads the stored "2" back
                    // as Version2 and any other value as Version1.
                    sql = AddSQLParameter(sql, "#KontoplanVersion#", ((int)hovedartInfo.kontoplanVersion + 1).ToString());

                    sqlServer.DatabaseDM.ExecuteImmediate(sql);
                }
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke gemme de valgte hovedarter.", ex);
            }
        }

        /// <summary>
        /// Indlæser hovedarter, som er valgt tidligere.
        /// </summary>
        /// <param name="server">Server objekt som indeholder det valgte datawarehouse</param>
        /// <param name="chosenDataSetSourceInfo">Information om valgt datasættet. Hovedart systemet indsætter i objektet.</param>
        private static void LoadHovedarter(ISQLServer server, IChosenDataSetSourcesInfosNS chosenDataSetSourceInfo)
        {
            try
            {
                // The result Hashtable is enumerated directly, and a Hashtable has no defined
                // order. Hovedarter are therefore appended in an order that need not match the
                // table's. Each entry's value is one record keyed by column name.
                Hashtable tempMultiRecords = server.DatabaseDM.ExecuteWithResults(Const.SQL_DM_HENT_NS_HOVEDARTER_KONFIG);

                foreach (DictionaryEntry _entry in tempMultiRecords)
                {
                    Hashtable record = _entry.Value as Hashtable;
                    // A new HovedartInfo is created for each record, so loaded entries never share
                    // an object with anything already in the list.
                    IHovedartInfo tempInfo = new HovedartInfo();

                    // Hent værdier
                    string strHovedartNavn = Functions.GetHashTableValueAsString(record, "HovedartNavn");
                    int intHovedartNr = Functions.GetHashTableValueAsInt(record, "HovedartNr");
                    string strUnderartNavn = Functions.GetHashTableValueAsString(record, "UnderartNavn");
                    int intUnderartNr = Functions.GetHashTableValueAsInt(record, "UnderartNr");
                    int intFraKonto = Functions.GetHashTableValueAsInt(record, "FraKonto");
                    int intTilKonto = Functions.GetHashTableValueAsInt(record, "TilKonto");
                    int intErAktiv = Functions.GetHashTableValueAsInt(record, "ErAktiv");
                    string strTempTempNavn = Functions.GetHashTableValueAsString(record, "TemplateNavn");
                    string strKontoplanVersion = Functions.GetHashTableValueAsString(record, "KontoplanVersion");

                    // Sæt objektets værdier.
                    tempInfo.Title = strHovedartNavn;
                    tempInfo.HovedartNr = intHovedartNr;
                    tempInfo.UnderartNavn = strUnderartNavn;
                    tempInfo.UnderartNr = intUnderartNr;
                    tempInfo.FromAccount = intFraKonto;
                    tempInfo.ToAccount = intTilKonto;
                    tempInfo.Active = intErAktiv;
                    tempInfo.TemplateName = strTempTempNavn;
                    if(strKontoplanVersion == "2")
                    {
                        tempInfo.kontoplanVersion = KontoplanVersion.Version2;

                    }
                    else
                    {
                        tempInfo.kontoplanVersion = KontoplanVersion.Version1;

                    }

                    // Entries are added without checking for an equal hovedart already present in
                    // the collection.
                    chosenDataSetSourceInfo.Hovedarter.Add(tempInfo);
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading, converting or adding a record ends the load. Records
                // added before it stay in Hovedarter.
                throw new FatalSystemException("Kunne ikke læse hovedarter.", ex);
            }

        }
    }
}
