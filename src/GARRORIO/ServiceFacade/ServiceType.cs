using System;
using System.Reflection;

namespace GARRORIO.ServiceFacade
{
    /// <summary>
    /// Denne klasse indkapulserer detail oplysninger for en service-type.
    /// </summary>
    public class ServiceType
    {
        #region initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public ServiceType()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="typeId">Type id for (den abstrakte) type.</param>
        /// <param name="typeName">Name på den Type der skal instantieres.</param>
        /// <param name="assemblyName">Definition af den DLL hvori typen er implementeret.</param>
        /// <param name="isSingleton">
        /// Angivelse af om der skal laves en singleton instans af objektet, hvilket betyder den
        /// oprettes første gang der anmodes om den og genbruges i det følgende. Hvis dette
        /// ikke angives oprettes der en ny instans hver gang type efterspørges.
        /// </param>
        public ServiceType(
            string typeId,
            string typeName,
            string assemblyName,
            bool isSingleton)
        {
            this.typeId = typeId;
            this.typeName = typeName;
            this.assemblyName = assemblyName;
            this.isSingleton = isSingleton;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="typeId">Type id for (den abstrakte) type.</param>
        /// <param name="typeName">Name på den Type der skal instantieres.</param>
        /// <param name="assemblyName">Definition af den DLL hvori typen er implementeret.</param>
        /// <param name="isSingleton">
        /// Angivelse af om der skal laves en singleton instans af objektet, hvilket betyder den
        /// oprettes første gang der anmodes om den og genbruges i det følgende. Hvis dette
        /// ikke angives oprettes der en ny instans hver gang type efterspørges.
        /// </param>
        /// <param name="argList">
        /// Dette arrayet indeholder typeId'er af nødvendige constructorparametre. Hvis der ikke specificeres mindst
        /// 1 parameter anvendes constructoren uden parametre.
        /// </param>
        public ServiceType(
            string typeId,
            string typeName,
            string assemblyName,
            bool isSingleton,
            params string[] argList)
        {
            this.typeId = typeId;
            this.typeName = typeName;
            this.assemblyName = assemblyName;
            this.isSingleton = isSingleton;

            // With no extra ids the array stays null, and GetConstructorArgObjects then passes
            // null, which selects the parameterless constructor. The params array itself is never
            // null unless a caller passes null explicitly.
            if(argList.Length != 0)
            {
                this.constructorArgArray = new ConstructorArg[argList.Length];

                for(int i = 0; i < argList.Length; i++)
                {
                    constructorArgArray[i] = new ConstructorArg(i,argList[i]);
                }
            }
        }
        #endregion

        #region properties
        /// <summary>
        /// Type id for (den abstrakte) type.
        /// </summary>
        public string TypeId
        {
            set { typeId = value; }
            get { return typeId; }
        }

        /// <summary>
        /// Name på den Type der skal instantieres.
        /// </summary>
        public string TypeName
        {
            set { typeName = value; }
            get { return typeName; }
        }

        /// <summary>
        /// Definition af den DLL hvori typen er implementeret.
        /// </summary>
        public string AssemblyName
        {
            set { assemblyName = value;  }
            get { return assemblyName; }
        }

        /// <summary>
        /// Denne egenskab har til formål at definere om ønsket instans er en singleton instans.
        /// Dvs. om der skal oprettes een instans af typen og så i det følgende anvende denne
        /// for alle næste indgange. true - betyder der er tale om singleton, false - betyder
        /// der er tale om en ikke singleton type dvs. der oprettes altid en ny instans af
        /// pågældende type.
        /// </summary>
        public bool IsSingleton
        {
            set { isSingleton = value; }
            get { return isSingleton; }
        }

        /// <summary>
        /// Liste af constructor typeId'er
        /// </summary>
        public ConstructorArg[] ConstructorArgArray
        {			
            set { constructorArgArray = value; }
            get { return constructorArgArray; }
        }
        #endregion

        /// <summary>
        /// Denne metode opretter en instans af typen.
        /// </summary>
        /// <param name="argList">Array med evt. constructor parametre. Hvis der ikke er krav om nogle
        ///  parametre angives null, hvilket medføre opslag på constructoren uden parametre.</param>
        /// <returns>Instansen af typen.</returns>
        public object CreateInstanceWithConstructorArgs(object[] argList)
        {
            // The DeclaredOnly and Instance binding flags mean only public instance constructors
            // declared on this type are matched. The constructor is chosen from the runtime types
            // of argList, so the resolved objects must fit the parameter types. Unwrap gives the
            // real object from the returned ObjectHandle.
            return Activator.CreateInstance(this.AssemblyName, this.TypeName, false,
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.CreateInstance | BindingFlags.DeclaredOnly,
                null, argList, null, null, null).Unwrap();
        }

        /// <summary>
        /// Denne metode opretter, ud fra denne instans, et array med constructor parametre der tilhører
        /// typens constructor.
        /// </summary>
        /// <returns>Array med constructor parametre.</returns>
        public object[] GetConstructorArgObjects()
        {
            object [] constructorArgs = null;

            if(constructorArgArray != null && constructorArgArray.Length != 0)
            {
                constructorArgs = new object[constructorArgArray.Length];

                for(int i =0; i < constructorArgArray.Length;i++)
                {
                    // An unregistered argument id gives null here, and the next line then throws a
                    // NullReferenceException, which ServiceLocator wraps.
                    ServiceType serviceType = 
                        ServiceTypeList.GetInstance.GetTypeDef(constructorArgArray[i].ArgTypeId);

                    // Arguments are resolved recursively through their own singleton or
                    // non-singleton rules, so a cycle between registrations would recurse until
                    // the stack overflows. For example, DatabaseServerLogicNS resolves to the
                    // shared DatabaseServerDAO plus the shared DataWarehouseNSPluginConfigDAO.
                    constructorArgs[i] = serviceType.GetObject();
                }
            }

            return constructorArgs;
        }

        /// <summary>
        /// Denne metode udleder hvilken instans der skal tilbydes ved serviceanmodningen.
        /// Er typen en singleton og findes instansen allerede, returneres denne. Ellers oprettes
        /// en ny instans, hvor constructor parametrene hentes rekursivt via deres egne typer.
        /// </summary>
        /// <returns>ServiceType type instans</returns>
        public object GetObject()
        {
            object serviceObject = null;
            object[] constructorArgs = null;

            // A non-singleton type is never cached, and its arguments are resolved again on every
            // call.
            if(!this.IsSingleton)
            {
                constructorArgs = GetConstructorArgObjects();
				
                serviceObject = CreateInstanceWithConstructorArgs(constructorArgs);
				
                if(serviceObject == null)
                {
                    throw new Exception (
                        string.Format(
                        "Object kunne oprettes for TypeId '{0}'.", this.typeId));
                }
            }
            else
            {
                ServiceObjects objects = ServiceObjects.GetInstance;

                // Looking up and then adding is not atomic, so concurrent first calls can create
                // the instance twice and then fail in AddObject.
                if(objects.IsObjectInUse(this.TypeId) == true)
                {
                    serviceObject = objects.GetObject(this.TypeId);
                }
                else
                {
                    constructorArgs = GetConstructorArgObjects();
				
                    serviceObject = CreateInstanceWithConstructorArgs(constructorArgs);

                    if(serviceObject == null)
                    {
                        throw new Exception (
                            string.Format(
                            "Object kunne oprettes for TypeId '{0}'..", this.typeId));
                    }
				
                    // The object is cached only after construction succeeds, so a constructor that
                    // throws leaves nothing cached and the next request tries again.
                    objects.AddObject(this.TypeId,serviceObject);
                }
            }

            return serviceObject;
        }

        #region private fields
        private string typeId;
        private string typeName;
        private string assemblyName;
        private bool isSingleton;
		private ConstructorArg[] constructorArgArray;
        #endregion
    }
}
