using System;
using System.CodeDom.Compiler;
using System.Threading.Tasks;
using System.ServiceModel;
using System.Windows.Forms;

namespace MemoCommonUpdater.UpdateProvider {
  [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  [ServiceContractAttribute(ConfigurationName = "UpdateProvider.IUpdateProviderService")]
  public interface IUpdateProviderService {

    [OperationContractAttribute(Action = "http://tempuri.org/IUpdateProviderService/GetLatestUpdateVersion", ReplyAction = "http://tempuri.org/IUpdateProviderService/GetLatestUpdateVersionResponse")]
    decimal GetLatestUpdateVersion(string ApplicationID);

    [OperationContractAttribute(Action = "http://tempuri.org/IUpdateProviderService/GetLatestUpdateVersion", ReplyAction = "http://tempuri.org/IUpdateProviderService/GetLatestUpdateVersionResponse")]
    System.Threading.Tasks.Task<decimal> GetLatestUpdateVersionAsync(string ApplicationID);

    [OperationContractAttribute(Action = "http://tempuri.org/IUpdateProviderService/GetSizeOfUpdateFile", ReplyAction = "http://tempuri.org/IUpdateProviderService/GetSizeOfUpdateFileResponse")]
    int GetSizeOfUpdateFile(string ApplicationID);

    [OperationContractAttribute(Action = "http://tempuri.org/IUpdateProviderService/GetSizeOfUpdateFile", ReplyAction = "http://tempuri.org/IUpdateProviderService/GetSizeOfUpdateFileResponse")]
    System.Threading.Tasks.Task<int> GetSizeOfUpdateFileAsync(string ApplicationID);

    [OperationContractAttribute(Action = "http://tempuri.org/IUpdateProviderService/GetFileBytes", ReplyAction = "http://tempuri.org/IUpdateProviderService/GetFileBytesResponse")]
    UpdateFilePackage GetFileBytes(string ApplicationID, int StartByte, int GetBytes);

    [OperationContractAttribute(Action = "http://tempuri.org/IUpdateProviderService/GetFileBytes", ReplyAction = "http://tempuri.org/IUpdateProviderService/GetFileBytesResponse")]
    System.Threading.Tasks.Task<UpdateFilePackage> GetFileBytesAsync(string ApplicationID, int StartByte, int GetBytes);

    [OperationContractAttribute(Action = "http://tempuri.org/IUpdateProviderService/GetNotyfyFileBytes", ReplyAction = "http://tempuri.org/IUpdateProviderService/GetNotyfyFileBytesResponse")]
    UpdateFilePackage GetNotyfyFileBytes(string ApplicationID);

    [OperationContractAttribute(Action = "http://tempuri.org/IUpdateProviderService/GetNotyfyFileBytes", ReplyAction = "http://tempuri.org/IUpdateProviderService/GetNotyfyFileBytesResponse")]
    System.Threading.Tasks.Task<UpdateFilePackage> GetNotyfyFileBytesAsync(string ApplicationID);

    [OperationContractAttribute(Action = "http://tempuri.org/IUpdateProviderService/SetLatestUpdateVersion", ReplyAction = "http://tempuri.org/IUpdateProviderService/SetLatestUpdateVersionResponse")]
    bool SetLatestUpdateVersion(string ApplicationID, decimal Version, string FileName, string UpdateMemo);

    [OperationContractAttribute(Action = "http://tempuri.org/IUpdateProviderService/SetLatestUpdateVersion", ReplyAction = "http://tempuri.org/IUpdateProviderService/SetLatestUpdateVersionResponse")]
    System.Threading.Tasks.Task<bool> SetLatestUpdateVersionAsync(string ApplicationID, decimal Version, string FileName, string UpdateMemo);

    [OperationContractAttribute(Action = "http://tempuri.org/IUpdateProviderService/SetFileBytes", ReplyAction = "http://tempuri.org/IUpdateProviderService/SetFileBytesResponse")]
    bool SetFileBytes(string ApplicationID, UpdateFilePackage filePack);

    [OperationContractAttribute(Action = "http://tempuri.org/IUpdateProviderService/SetFileBytes", ReplyAction = "http://tempuri.org/IUpdateProviderService/SetFileBytesResponse")]
    System.Threading.Tasks.Task<bool> SetFileBytesAsync(string ApplicationID, UpdateFilePackage filePack);

    [OperationContractAttribute(Action = "http://tempuri.org/IUpdateProviderService/SetNotifyFileBytes", ReplyAction = "http://tempuri.org/IUpdateProviderService/SetNotifyFileBytesResponse")]
    bool SetNotifyFileBytes(string ApplicationID, UpdateFilePackage filePack);

    [OperationContractAttribute(Action = "http://tempuri.org/IUpdateProviderService/SetNotifyFileBytes", ReplyAction = "http://tempuri.org/IUpdateProviderService/SetNotifyFileBytesResponse")]
    System.Threading.Tasks.Task<bool> SetNotifyFileBytesAsync(string ApplicationID, UpdateFilePackage filePack);
  }
}
