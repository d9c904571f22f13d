namespace MemoCommonUpdater.UpdateProvider {
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class UpdateProviderServiceClient : System.ServiceModel.ClientBase<IUpdateProviderService>, IUpdateProviderService {
        
        /// <remarks/>
        public UpdateProviderServiceClient() {
        }
        
        /// <remarks/>
        public UpdateProviderServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <remarks/>
        public UpdateProviderServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public UpdateProviderServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public UpdateProviderServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <remarks/>
        public decimal GetLatestUpdateVersion(string ApplicationID) {
            return base.Channel.GetLatestUpdateVersion(ApplicationID);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<decimal> GetLatestUpdateVersionAsync(string ApplicationID) {
            return base.Channel.GetLatestUpdateVersionAsync(ApplicationID);
        }
        
        /// <remarks/>
        public int GetSizeOfUpdateFile(string ApplicationID) {
            return base.Channel.GetSizeOfUpdateFile(ApplicationID);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<int> GetSizeOfUpdateFileAsync(string ApplicationID) {
            return base.Channel.GetSizeOfUpdateFileAsync(ApplicationID);
        }
        
        /// <remarks/>
        public UpdateFilePackage GetFileBytes(string ApplicationID, int StartByte, int GetBytes) {
            return base.Channel.GetFileBytes(ApplicationID, StartByte, GetBytes);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<UpdateFilePackage> GetFileBytesAsync(string ApplicationID, int StartByte, int GetBytes) {
            return base.Channel.GetFileBytesAsync(ApplicationID, StartByte, GetBytes);
        }
        
        /// <remarks/>
        public UpdateFilePackage GetNotyfyFileBytes(string ApplicationID) {
            return base.Channel.GetNotyfyFileBytes(ApplicationID);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<UpdateFilePackage> GetNotyfyFileBytesAsync(string ApplicationID) {
            return base.Channel.GetNotyfyFileBytesAsync(ApplicationID);
        }
        
        /// <remarks/>
        public bool SetLatestUpdateVersion(string ApplicationID, decimal Version, string FileName, string UpdateMemo) {
            return base.Channel.SetLatestUpdateVersion(ApplicationID, Version, FileName, UpdateMemo);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<bool> SetLatestUpdateVersionAsync(string ApplicationID, decimal Version, string FileName, string UpdateMemo) {
            return base.Channel.SetLatestUpdateVersionAsync(ApplicationID, Version, FileName, UpdateMemo);
        }
        
        /// <remarks/>
        public bool SetFileBytes(string ApplicationID, UpdateFilePackage filePack) {
            return base.Channel.SetFileBytes(ApplicationID, filePack);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<bool> SetFileBytesAsync(string ApplicationID, UpdateFilePackage filePack) {
            return base.Channel.SetFileBytesAsync(ApplicationID, filePack);
        }
        
        /// <remarks/>
        public bool SetNotifyFileBytes(string ApplicationID, UpdateFilePackage filePack) {
            return base.Channel.SetNotifyFileBytes(ApplicationID, filePack);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<bool> SetNotifyFileBytesAsync(string ApplicationID, UpdateFilePackage filePack) {
            return base.Channel.SetNotifyFileBytesAsync(ApplicationID, filePack);
        }
    }
}
