/*
 * Asks Windows Installer for the products that share an upgrade code and keeps those installed for
 * the current user, logging each step through the supplied callback.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Shared
{
  internal sealed class MSIUtils
  {
    internal static readonly Guid Sync4UpgradeCode = new Guid("{85BBBEAD-4933-4BC5-8008-FD0A6F8170A7}");

    internal static List<string> FetchProductCodes(Guid upgradeCode, Action<string> log)
    {
      log($"Getting product codes - upgrade code: {upgradeCode}");
      uint index = 0;
      uint error = 0;
      var codes = new List<string>();
      // Enumerates by increasing index until ERROR_NO_MORE_ITEMS. Other errors are logged and the
      // next index is tried. The 39-character buffer fits a braced GUID string plus its
      // terminator.
      while(error != 259 /*ERROR_NO_MORE_ITEMS*/)
      {
        var sb = new StringBuilder(39);
        error = Native.MSI.NativeMethods.MsiEnumRelatedProducts(upgradeCode.ToString("B"), 0, index++, sb);
        if(error == 0 && sb != null)
        {
          var productCode = sb.ToString();
          var name = GetProductInfo(productCode, "ProductName");
          log($"Found product code - upgrade code: {upgradeCode}, product code: {productCode}, name: {name}");
          var state = Native.MSI.NativeMethods.MsiQueryProductState(productCode);
          // Only products in the default, fully installed state are returned. Products in other
          // states are logged and skipped.
          if(state == Native.MSI.INSTALLSTATE.INSTALLSTATE_DEFAULT)
          {
            log($"Product code is installed for this user - product code: {productCode}, state: {state}");
            codes.Add(productCode);
          }
          else
          {
            log($"Product not installed for current user - product code: {productCode}, state: {state}");
          }
        }
        else if(error != 259 /*ERROR_NO_MORE_ITEMS*/) log($"Failed to find next product code - upgrade code: {upgradeCode}, error: {error}");
      }
      log($"Found product codes - count: {codes.Count}");
      return codes;
    }

    /// <summary>
    /// Starts with a small buffer. On ERROR_MORE_DATA the API writes the needed length into len,
    /// and the call repeats with room for one more character for the terminator. Any other error
    /// returns null.
    /// </summary>
    static string GetProductInfo(string productCode, string property, uint len = 4)
    {
      var sb = new StringBuilder((int) len);
      var error = Native.MSI.NativeMethods.MsiGetProductInfo(productCode, property, sb, ref len);
      if(error == 0 /*ERROR_SUCCESS*/) return sb.ToString();
      if(error == 234 /*ERROR_MORE_DATA*/) return GetProductInfo(productCode, property, len + 1);
      return null;
    }
  }
}
