/*
 * Calls a remote update service in two ways. The first sends HTTP GET requests built from the
 * configured root URL plus a method name and an argument string, then returns the UTF-8 response
 * body as text or parses it as an integer. The second is a shared WCF client whose endpoint
 * address InitializeWcfService replaces from settings, with a built-in fallback.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using MemoCommonUpdater.Lib;
using MemoCommonUpdater.UpdateProvider;

namespace MemoCommonUpdater.Svc
{
    internal static class ServiceAccess
  {
    internal static int InvokeIntService(string methodName, string args)
    {
      var ret = invokeServiceCommon(methodName, args);

      // An empty body maps to -1; any other non-numeric body makes int.Parse throw.
      if (ret == string.Empty) { ret = "-1";}
      return int.Parse(ret);
    }

    internal static string InvokeStringService(string methodName, string args)
    {
      var ret = invokeServiceCommon(methodName, args);

      if (ret == string.Empty) { ret = "-1"; }
      return ret;
    }

    private static string invokeServiceCommon(string methodName, string args)
    {
      // args is appended right after the method name with no separator, so it must carry its own
      // "?" or "/".
      var objRequest =
        WebRequest.Create(Properties.Settings.Default["SrvRootURL"].ToString() + "Service/" + methodName + args);
      objRequest.Headers.Add("Accept-Language:ja,en-us;q=0.7,en;q=0.3");

      // Failed requests throw here and are not caught, so the exception reaches the caller.
      var objResponse = objRequest.GetResponse();

      var retVal = string.Empty;
      using (var objStream = objResponse.GetResponseStream()) {
        using (var objReader = new StreamReader(objStream, Encoding.UTF8)) {
          retVal = objReader.ReadToEnd();
        }
      }
      if (retVal == null) { retVal = string.Empty; }

      return retVal;
    }

    internal static void InitializeWcfService()
    {
      var URL = Properties.Settings.Default.ServiceURL;
      // A blank or whitespace-only setting falls back to the built-in address below.
      if (ConvUtils.ToString2(URL).Trim().Length == 0)
      {
        URL = "http://www.updates.example/MemoCommonUpdater/UpdateProviderService.svc";
      }
      MyWcfService.Endpoint.Address = new System.ServiceModel.EndpointAddress(URL);
    }

    internal static UpdateProviderServiceClient MyWcfService = new UpdateProviderServiceClient();
  }
}
