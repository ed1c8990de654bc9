/*
 * XOR helpers sit beside the account plugin, which builds its work window and then a template
 * window tied to it. The plugin's name joins the account code and id around a string SERT decodes
 * at run time, and Start, Stop and ResetCount all act on the work window.
 */
using Obsalin;
using Obsalin.Libs;
using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using Directory = System.IO.Directory;

class Module1
{
    /// <summary>
    /// Each character is XORed with n and cut to its low 16 bits; callers from another assembly get
    /// null instead of text.
    /// </summary>
    public static string SERT(string e, int n)
    {
        if (System.Reflection.Assembly.GetExecutingAssembly().FullName == System.Reflection.Assembly.GetCallingAssembly().FullName)
        {
            var s = new StringBuilder();

            // XOR each character of the input with the key
            for (int i = 0; i < e.Length; i++)
            {
                s.Append((char)(e[i] ^ n));
            }

            return s.ToString();
        }

        return null;
    }
  /// <summary>
  /// The key repeats cyclically: with a two-character key, positions 0, 2, 4 use key[0] and 1, 3, 5
  /// use key[1].
  /// </summary>
  public static string XorCipherText(string text, string key)
  {
    var sb = new StringBuilder();
    int k = 0;

    for (int i = 0; i < text.Length; i++)
    {
      // XOR the current character of text with the corresponding character of key
      char xorChar = (char)(text[i] ^ key[k % key.Length]);

      // Append the XOR result to the StringBuilder
      sb.Append(xorChar);

      // Move to the next character of key,
      // wrapping around if necessary
      k++;
    }

    return sb.ToString();
  }
  /// <summary>
  /// Runs the same steps as XorCipherText, so equal inputs give equal output.
  /// </summary>
  public static string XorCipherTextVariant(string text, string key)
  {
    var sb = new StringBuilder();
    int k = 0;

    for (int i = 0; i < text.Length; i++)
    {
      // XOR the current character of text with the corresponding character of key
      char xorChar = (char)(text[i] ^ key[k % key.Length]);

      // Append the XOR result to the StringBuilder
      sb.Append(xorChar);

      // Move to the next character of key,
      // wrapping around if necessary
      k++;
    }

    return sb.ToString();
  }
}

namespace Obsalin
{
public class AppPlugin : IPlugin2
{
  public readonly Account Account;

  public readonly BrowserHostForm FrmPlugin;
  public readonly FrmTemplate FrmTemplate;

  public AppPlugin(Account account, object frmMenu)
  {
    Account = account;
    FrmPlugin = new(account, frmMenu);
    // Built after FrmPlugin because the template window receives the work window.
    FrmTemplate = new(account, frmMenu, FrmPlugin);
  }

  public string Name()
  {
    return Account.Code + Module1.SERT("\uEC5A", 1366355063)  + Account.Id;
  }

  public FrmTemplate PluginForm()
  {
    return FrmTemplate;
  }

  public void Stop()
  {
    FrmPlugin.Close();
  }

  public void ResetCount()
  {
    FrmPlugin.ResetCount();
  }

  /// <summary>
  /// Without an await, FrmPlugin.Start runs synchronously, and any exception it throws is rethrown
  /// into the returned Task.
  /// </summary>
  public async Task Start()
  {
    try
    {
      FrmPlugin.Start();
    }
    catch (Exception)
    {
      throw;
    }
  }
}

}
