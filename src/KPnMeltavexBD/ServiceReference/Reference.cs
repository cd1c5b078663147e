namespace KPnMeltavexBD.ServiceReference {
    /// <summary>
    /// Representa el interfaz de un nuevo contrato para las llamadas a los métodos
    ///  dinámicos de la capa de datos.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKPnMeltavexWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKPnMeltavexWCF {
        
        /// <summary>
        /// Actualiza las modificaciones producto de una ejecución de método como transacción.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnMeltavexWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKPnMeltavexWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        /// <summary>
        /// Obtiene los registros resultantes de una ejecución de método.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnMeltavexWCF/AS_GetRecords", ReplyAction="http://kactus/IKPnMeltavexWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        /// <summary>
        /// Permite la creación dinámica de solicitudes de obtención de datos (consultas).
        /// </summary>
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnMeltavexWCF/AS_DataRequest", ReplyAction="http://kactus/IKPnMeltavexWCF/AS_DataRequestResponse")]
        object AS_DataRequest(string ProviderName, object[] Data);

        /// <summary>
        /// Obtiene los nombres de los métodos disponibles en la capa de datos.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnMeltavexWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKPnMeltavexWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        /// <summary>
        /// Obtiene los parámetros de un procedimiento ubicado en la capa de datos.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnMeltavexWCF/AS_GetParams", ReplyAction="http://kactus/IKPnMeltavexWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        /// <summary>
        /// Informa los datos de registro que se desea editar.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnMeltavexWCF/AS_RowRequest", ReplyAction="http://kactus/IKPnMeltavexWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

        /// <summary>
        /// Ejecuta un método ubicado en la capa de datos.
        /// </summary>
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnMeltavexWCF/AS_Execute", ReplyAction="http://kactus/IKPnMeltavexWCF/AS_ExecuteResponse")]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

        /// <summary>
        /// Envía los parámetros para el ingreso al sistema y recibe las respuestas.
        /// </summary>
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnMeltavexWCF/ProgramLogin", ReplyAction="http://kactus/IKPnMeltavexWCF/ProgramLoginResponse")]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        /// <summary>
        /// Permite la ejecución genérica de métodos de la capa de datos.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnMeltavexWCF/Generic", ReplyAction="http://kactus/IKPnMeltavexWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        /// <summary>
        /// Devuelve la fecha y hora actuales del servidor.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnMeltavexWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKPnMeltavexWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        /// <summary>
        /// Ejecuta la actualización de las variables de salida de las capas de datos.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnMeltavexWCF/ActualizarSalidas", ReplyAction="http://kactus/IKPnMeltavexWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnMeltavexWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKPnMeltavexWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnMeltavexWCF/GenerarRMT", ReplyAction="http://kactus/IKPnMeltavexWCF/GenerarRMTResponse")]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnMeltavexWCF/AsignaEmpresa", ReplyAction="http://kactus/IKPnMeltavexWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKPnMeltavexWCF/EjecutarSQL", ReplyAction="http://kactus/IKPnMeltavexWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
