namespace KNmRTPROBD.ServiceReference {
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmRTPROWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IAppServerService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRTPROWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmRTPROWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRTPROWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmRTPROWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRTPROWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmRTPROWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRTPROWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmRTPROWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRTPROWCF/AS_GetParams", ReplyAction="http://kactus/IKNmRTPROWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRTPROWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmRTPROWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRTPROWCF/AS_Execute", ReplyAction="http://kactus/IKNmRTPROWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRTPROWCF/ProgramLogin", ReplyAction="http://kactus/IKNmRTPROWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRTPROWCF/Generic", ReplyAction="http://kactus/IKNmRTPROWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRTPROWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmRTPROWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRTPROWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmRTPROWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRTPROWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmRTPROWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        /// <summary>
        /// Metodo       : GENERAR REMOTE
        /// Descripción  : Obtiene los programas configurados para el cliente usuario
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRTPROWCF/GenerarRMT", ReplyAction="http://kactus/IKNmRTPROWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        /// <summary>
        /// Metodo       : ASIGNAR EMPRESA
        /// Descripción  : Asignar Configuración de Empresa para Programa
        /// </summary>
        /// <param name="pDataIN">
        ///   0 --> Tipo de Cliente (1: externo, 2: local)
        ///   1 --> FK COD CLIENTE (BD Local)
        ///   2 --> CODIGO CLIENTE 
        ///   3 --> CODIGO USUARIO
        ///   4 --> NOMBRE USUARIO
        ///   5 --> CODIGO PERFIL  
        ///   6 --> EMPR MACHINE.CONFIG 
        ///   7 --> CONEXION (HCONN)
        /// </param>
        /// <returns>Void</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRTPROWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmRTPROWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        /// <summary>
        /// Metodo       : Ejecutar SQL
        /// Descripción  : Ejecuta SQL
        /// </summary>
        /// <param name="pDataIN">
        ///     [0] --> Tipo
        ///     [1] --> SQL
        /// </param>
        /// <pDataOUT name="pDataOUT">
        ///    Retorna Datos
        /// </pDataOUT>      
        /// <param name="pStError">Envia error en variable</param>
        /// <returns>Int</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRTPROWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmRTPROWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
