using System;
using System.Collections;
using System.Xml.Serialization;

using GARRORIO.Common.Exceptions;

namespace GARRORIO.Framework.Classes
{
    /// <summary>
    /// Used by plug-in controls to return error messages and run results to the host.
    /// </summary>
    [Serializable]
    public class GARRORIORunResult
    {
        /// <summary>
        /// internal boolean
        /// </summary>
        private bool runSucceeded;

        /// <summary>
        /// internal list of messages
        /// </summary>
        private ArrayList lstException;

        /// <summary>
        /// sets/returns boolean telling if a run was succesful
        /// </summary>
        public bool RunSucceeded
        {
            get { return runSucceeded; }
            set { runSucceeded = value; }
        }
        
        /// <summary>
        /// retuns/sets list of exceptions
        /// </summary>
        public ArrayList Exceptions
        {
            get { return lstException; }
            // Set can replace the list with null, and ErrorMessages then throws on Count.
            set { lstException = value; }
        }

        /// <summary>
        /// default constructor
        /// </summary>
        public GARRORIORunResult()
        {
            this.runSucceeded = false;
            this.lstException = new ArrayList();
        }

        /// <summary>
        /// Transforms all exceptions into a message as one string
        /// </summary>
        /// <returns>a string containing all of the error messages</returns>
        public string ErrorMessages
        {
            get
            {
                string xMessage = "";

                if (Exceptions.Count > 0)
                {
                    // The text is Danish and is shown to the user; every message starts with a
                    // blank line so it can be appended to other text.
                    xMessage += "\n\nDer er registreret følgende detaljer omkring fejlen(e):";
                    // Each element is cast to Exception, so anything else stored in the ArrayList
                    // throws InvalidCastException here.
                    foreach (Exception x in Exceptions)
                    {
                        xMessage += "\n\n" + x.Message;
                    }
                }
                else
                {
                    xMessage += "\n\nDer er ikke registreret nogle detaljer omkring fejlen(e).";
                }

                return xMessage;
            }
        }
    }
}
