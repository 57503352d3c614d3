/*
 * Keeps a lazily created instance that queues an email and proposed locations in one
 * SendDataElement and sends them to the app server. The constructor restores the queue from a
 * binary cache file under the persistent data path. Each Send call updates the element and then
 * calls SendData. SendData probes connectivity, posts the OAuth key with the element's JSON, and
 * clears the queue only on a "1" reply. CacheData writes unsent data to the cache or deletes the
 * cache when nothing is queued. Post and GetSource log failures and return an empty string instead
 * of throwing.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using ZenteNo.Core;
using ZenteNo.Connection.Elements;
using UnityEngine;

namespace ZenteNo.Connection
{
  public class ConnectionManager
  {
    private const string FilePath = "/cache.dat";
    private static ConnectionManager _instance;

    private SendDataElement _sendDataElement;

    private ConnectionManager()
    {
      // A missing cache file or a failed deserialization both leave the manager with a new, empty
      // element.
      if (!LoadCachedData())
        _sendDataElement = new SendDataElement();
    }

    public static ConnectionManager Instance
    {
      get { return _instance ?? (_instance = new ConnectionManager()); }
    }

    private bool LoadCachedData()
    {
      var path = Application.persistentDataPath + FilePath;
      if (!File.Exists(path))
        return false;

      var bf = new BinaryFormatter();
      var file = File.Open(path, FileMode.Open);
      try
      {
        _sendDataElement = (SendDataElement)bf.Deserialize(file);
      }
      catch
      {
        return false;
      }
      finally
      {
        file.Close();
      }
      return true;
    }

    public void SendEmail(string email)
    {
      _sendDataElement.Email = email;

      SendData();
    }

    public void SendLocation(ProposedLocationElement locationInfo)
    {
      _sendDataElement.AddProposedPlace(locationInfo);

      SendData();
    }

    public void SendData()
    {
      // Every call makes a full web request to check connectivity before it posts anything.
      if (!IsInternetAvailable() || _sendDataElement.IsEmpty())
        return;

      var uri = ApplicationManager.Instance.AppServerUrl;
      var pairs = new NameValueCollection
        {
          { "oauth", ApplicationManager.Instance.OauthKey },
          { "data", _sendDataElement.ToJson() }
        };

      var result = Post(uri, pairs);
      // Any other reply, including the empty string Post returns on failure, keeps the data queued
      // for a later SendData or CacheData.
      if (result == "1")
      {
        _sendDataElement.Clear();
      }
    }

    public void CacheData()
    {
      var path = Application.persistentDataPath + FilePath;
      if (_sendDataElement.IsEmpty())
      {
        // An empty queue removes any earlier cache, so stale data is not reloaded on the next
        // start.
        File.Delete(path);
        return;
      }

      var bf = new BinaryFormatter();
      var file = File.Create(path);
      bf.Serialize(file, _sendDataElement);
      file.Close();
    }

    public static string Post(string uri, NameValueCollection pairs)
    {
      var result = string.Empty;

      try
      {
        using (var client = new WebClient())
        {
          var response = client.UploadValues(uri, pairs);
          result = Encoding.UTF8.GetString(response);
        }
      }
      catch (Exception e)
      {
        Debug.Log("There is problem with connection to " + uri + "\n" + e.Message);
      }

      return result;
    }

    public static bool IsInternetAvailable()
    {
      const string source = "https://www.google.com";
      const string check = "schema.org/WebPage";

      var content = GetSource(source);
      // GetSource returns an empty string on any failure, so Contains gives false and counts as
      // offline.
      return content.Contains(check);
    }

    public static string GetSource(string uri, int loadChars = 0)
    {
      var request = (HttpWebRequest)WebRequest.Create(uri);

      try
      {
        using (var response = request.GetResponse() as HttpWebResponse)
        {
          // Statuses from 200 to 298 are accepted, and anything else falls into the catch below.
          var goodStatusCode = (int)response.StatusCode < 299 && (int)response.StatusCode >= 200;
          if (!goodStatusCode)
            throw new Exception();
          using (var reader = new StreamReader(response.GetResponseStream()))
          {
            if (loadChars <= 0)
              return reader.ReadToEnd();
            // A single Read may fill fewer than loadChars slots, and any unfilled slots stay as
            // null characters in the returned string.
            var result = new char[loadChars];
            reader.Read(result, 0, result.Length);
            return new String(result);
          }
        }
      }
      catch
      {
        Debug.Log("Cannot get source from " + uri);
        return string.Empty;
      }
    }

  }
}
