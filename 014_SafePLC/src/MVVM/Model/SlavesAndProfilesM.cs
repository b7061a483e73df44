/*
 * Collects library files and profile references so they can be serialized and later imported into
 * the library system. Files are stored by key, with slave-to-profile pairs, per-slave profile
 * lists and profile properties kept in separate maps. ImportAll replays them in order: it adds
 * missing files and saves, loads profiles for slaves added in that call, attaches listed profiles
 * to slaves, then saves again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace SafePLC.MVVM.Model
{
  #region declaration
  [DataContract(IsReference = false)]
  class SlavesAndProfilesM
  {
    [DataMember]
    private Dictionary<string, byte[]> _mapFiles = new Dictionary<string, byte[]>();
    [DataMember]
    private Dictionary<string, string> _mapToLoadProfiles = new Dictionary<string, string>();
    [DataMember]
    private Dictionary<string, List<string>> _mapProfilesInSlave = new Dictionary<string, List<string>>();
    [DataMember]
    private Dictionary<string, IEnumerable<Tuple<string, string>>> _profilesProperties = new Dictionary<string, IEnumerable<Tuple<string, string>>>();
    #endregion  
    #region Methods
    public byte[] this[string key]
    {
      // A missing key reads as null. The setter overwrites an existing entry, unlike AddFile.
      get { return _mapFiles.ContainsKey(key)   ? _mapFiles[key] : null;  }
      set{   _mapFiles[key] = value;     }
    }
    #endregion
    #region Public Methods
    /// <summary>
    /// Profile properties are not cleared here; only setProfileProperties replaces them.
    /// </summary>
    public void Reset()
    {
      _mapFiles.Clear();
      _mapToLoadProfiles.Clear();
      _mapProfilesInSlave.Clear();
    }
    public void AddFile(String key, byte[] value)
    {
      // Data contract deserialization does not run field initializers, so a field absent from the
      // serialized data can be null here.
      if (_mapFiles == null)
      {
        _mapFiles = new Dictionary<string, byte[]>();
      }
      // A duplicate key keeps the bytes of the first file added.
      if (!_mapFiles.ContainsKey(key))
      {
        _mapFiles.Add(key, value);
      }
    }
    #endregion

    #region internal methods
    internal void AddProfileRef(string slavePath, string profileId)
    {
      if (_mapProfilesInSlave == null)
      {
        _mapProfilesInSlave = new Dictionary<string, List<string>>();
      }
      if (_mapProfilesInSlave.ContainsKey(slavePath))
      {
        // Profile ids are appended without a duplicate check, so adding the same id twice lists it
        // twice.
        _mapProfilesInSlave[slavePath].Add(profileId);
      }
      else
      {
        _mapProfilesInSlave.Add(slavePath, new List<string>() { profileId });
      }
    }
    internal void setProfileAndFunctional(Dictionary<string, string> keyValuePairs)
    {
      // Replaces rather than merges, so earlier pairs are dropped.
      _mapToLoadProfiles = new Dictionary<string, string>();
      foreach (var pair in keyValuePairs)
      {
        _mapToLoadProfiles.Add(pair.Key, pair.Value);
      }
    }
    internal void setProfileProperties(Dictionary<string, IEnumerable<Tuple<string, string>>> keyValuePairs)
    {
      _profilesProperties = new Dictionary<string, IEnumerable<Tuple<string, string>>>();
      foreach (var pair in keyValuePairs)
      {
        _profilesProperties.Add(pair.Key, pair.Value);
      }
    }
    internal void ImportAll()
    {
      var errorDesc = "";
      var listOfImportedFiles = new List<string>();
      if (_mapFiles != null)
      {
        foreach (var file in _mapFiles.Keys)
        {
          // Files already in the library are skipped and not recorded, so the profile loading
          // below ignores them.
          if (!SafePlcApi.Current.LibraryProvider.LibrarySystem.FileExists(file))
          {
            try
            {
              // An UnauthorizedAccessException skips the file without recording it. errorDesc is
              // shared by every library call here and is not read afterwards.
              SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile(file, _mapFiles[file], ref errorDesc);
              listOfImportedFiles.Add(file);
            }
            catch (UnauthorizedAccessException) { }
          }
        }
      }
      SafePlcApi.Current.LibraryProvider.LibrarySystem.SaveLibrary();


      if (_mapToLoadProfiles != null)
      {
        foreach (var slavePath in _mapToLoadProfiles.Keys)
        {
          if (listOfImportedFiles.Contains(slavePath))
          {
            // The slave file is loaded first, and its result is passed as the second argument when
            // loading its paired profile path.
            var slave = SafePlcApi.Current.LibraryProvider.LibrarySystem.LoadProfile(slavePath, null, ref errorDesc);
            SafePlcApi.Current.LibraryProvider.LibrarySystem.LoadProfile(_mapToLoadProfiles[slavePath], slave, ref errorDesc);
          }
        }
      }

      if (_mapProfilesInSlave != null)
      {
        foreach (var slavePath in _mapProfilesInSlave.Keys)
        {
          var profileId = _mapProfilesInSlave[slavePath];
          // Every listed slave is loaded here, whether or not its file was imported in this call.
          // A null result skips the slave, and an IOException from adding profiles is ignored.
          var slave = (LibraryLogicalDevice)SafePlcApi.Current.LibraryProvider.LibrarySystem.LoadSlave(slavePath, null, ref errorDesc);
          if (slave != null)
          {
            try
            {
              Core.Commands.ImportLORRITORCommand.addProfileToSlave(slave, profileId, _profilesProperties);
            }
            catch (System.IO.IOException) { }
          }
        }
      }
      SafePlcApi.Current.LibraryProvider.LibrarySystem.SaveLibrary();
    }
    #endregion
  }
}
