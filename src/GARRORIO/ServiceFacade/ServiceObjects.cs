using System.Collections;
using System.Collections.Generic;

namespace GARRORIO.ServiceFacade
{
    /// <summary>
    /// Objekt der indeholder samlingen af oprettede service-objekter.
    /// </summary>
    public sealed class ServiceObjects
    {
        #region Singleton stuff
        /// <summary>
        /// The instance and the static table are built together in the static constructor, so the
        /// table exists before GetInstance can return.
        /// </summary>
        private static readonly ServiceObjects instance;

        static ServiceObjects()
        {
            instance = new ServiceObjects();
            objectsInUse = new Hashtable();
        }

        private ServiceObjects()
        {
        }

        /// <summary>
        /// Denne metode anvendes til at hente ServiceObjects samlingen.
        /// </summary>
        public static ServiceObjects GetInstance
        {
            get { return instance; }
        }
        #endregion

        #region private fields

        /// <summary>
        /// The table is static and never cleared, so cached singletons live for the whole
        /// AppDomain. Hashtable supports one writer with many readers, so concurrent first requests
        /// can still race.
        /// </summary>
        private static Hashtable objectsInUse;	//der er en fornuftig hashmetode på en string, så derfor bruges Hashtable

        #endregion

        #region public methods

        /// <summary>
        /// Denne metode indsætter et nyt element i samlingen.
        /// </summary>
        /// <param name="objectName">Objektets navn - dette indgår som key i oprettelsen af elementet i samlingen.</param>
        /// <param name="objectValue">Objektsets værdi.</param>
        /// <exception cref="System.Exception">I tilfælde af at der allerede eksisterer et element med angivet key.</exception>
        public void AddObject(string objectName, object objectValue)
        {
            // Two threads creating the same singleton at once can both reach this point, and the
            // second one throws here instead of getting the first one's instance.
            if(!objectsInUse.ContainsKey(objectName))
            {
                objectsInUse.Add(objectName,objectValue);    
            }
            else
            {
                throw new System.Exception(
                    string.Format(
                        "Et element i ServiceObjects med Key='{0}' findes allerede.",objectName));
            }
        }

        /// <summary>
        /// Denne metode søger samlingen for at finde et element med den ønskede key.
        /// </summary>
        /// <param name="objectName">Den ønskede keys ordlyd</param>
        /// <returns>
        /// True - keyen blev fundet.
        /// False - keyen blev ikke fundet.
        /// </returns>
        public bool IsObjectInUse(string objectName)
        {
            return objectsInUse.ContainsKey(objectName);
        }

        /// <summary>
        /// Denne metode søger samlingen for at finde et element med den ønskede key.
        /// </summary>
        /// <param name="objectName">Den ønskede keys ordlyd</param>
        /// <returns>
        /// Elementet med den ønskede key. Hvis der IKKE findes en entry med den ønskede key returneres null.
        /// </returns>
        public object GetObject(string objectName)
        {
            // A null value cannot be told apart from a missing key here, but ServiceType never
            // stores null because it throws first.
            if (objectsInUse.ContainsKey(objectName))
            {
                return objectsInUse[objectName];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Denne metode returnerer nøglerne i Objects Hashtablen.
        /// </summary>
        /// <returns>Liste med nøgler.</returns>
        public List<string> ListKeys
        {
            get
            {
                List<string> list = new List<string>();
                // Keys come out in hash order, not in insertion order.
                foreach(string key in objectsInUse.Keys)
                {
                    list.Add(key);
                }
                return list;
            }
        }

        /// <summary>
        /// Denne metode returnerer keys i Objects Hashtablen i form af
        /// en Collection for at bevare samme type som Hashtables indbyggede egenskaber.
        /// </summary>
        public ICollection CollectionKeys
        {
            // This returns the live key collection, so enumerating it while an object is being
            // added can throw.
            get { return objectsInUse.Keys; }
        }

        #endregion
    }
}
