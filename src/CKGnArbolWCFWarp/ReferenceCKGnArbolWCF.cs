namespace KGnArbolBD.ServiceReference {
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKGnArbolWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKGnArbolWCF {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnArbolWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKGnArbolWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        System.Object AS_ApplyUpdates(string ProviderName, System.Object Delta, int MaxErrors, out int ErrorCount, ref System.Object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnArbolWCF/AS_GetRecords", ReplyAction="http://kactus/IKGnArbolWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        System.Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref System.Object[] Params, ref System.Object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnArbolWCF/AS_DataRequest", ReplyAction="http://kactus/IKGnArbolWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        System.Object AS_DataRequest(string ProviderName, System.Object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnArbolWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKGnArbolWCF/AS_GetProviderNamesResponse")]
        System.Object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnArbolWCF/AS_GetParams", ReplyAction="http://kactus/IKGnArbolWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        System.Object AS_GetParams(string ProviderName, ref System.Object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnArbolWCF/AS_RowRequest", ReplyAction="http://kactus/IKGnArbolWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        System.Object AS_RowRequest(string ProviderName, System.Object Row, int RequestType, ref System.Object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnArbolWCF/AS_Execute", ReplyAction="http://kactus/IKGnArbolWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref System.Object Params, ref System.Object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnArbolWCF/ProgramLogin", ReplyAction="http://kactus/IKGnArbolWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnArbolWCF/Generic", ReplyAction="http://kactus/IKGnArbolWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnArbolWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKGnArbolWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnArbolWCF/ActualizarSalidas", ReplyAction="http://kactus/IKGnArbolWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnArbolWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKGnArbolWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnArbolWCF/GenerarRMT", ReplyAction="http://kactus/IKGnArbolWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnArbolWCF/AsignaEmpresa", ReplyAction="http://kactus/IKGnArbolWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnArbolWCF/EjecutarSQL", ReplyAction="http://kactus/IKGnArbolWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
