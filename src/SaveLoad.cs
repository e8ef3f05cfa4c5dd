/*
 * Saves and loads objects either to Steam remote storage, when SteamManager is initialized, or to
 * a local Saves folder. On save, the object is serialized with BinaryFormatter, turned into Base64
 * by ObjectToString and passed through EncryptDecrypt.Encrypt. The resulting string is then
 * serialized once more and written as bytes. LoadFile reverses each step and returns null when
 * there is no data or when anything throws. Local save files are marked read-only after writing,
 * and their attribute is reset to Normal before they are reopened. Errors are logged rather than
 * thrown.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class SaveLoad
{
    #region public functions
    ///<summary>
    ///Saves an object to file.
    ///The final file will be called fileName, and be stored in //gameRootPath//Saves//
    ///</summary>
    public static void SaveFile(string fileName, object obj)
    {
        try
        {
            // The Steam branch writes the whole blob in one FileWrite. The result is only logged,
            // so callers cannot tell whether the write succeeded.
            if(SteamManager.Initialized)
            {
                string objectString = ObjectToString(obj);
                string encryptedData = EncryptDecrypt.Encrypt(objectString);
                // Boxed as an object so the formatter writes a serialized string, which LoadFile
                // casts back with (string).
                object encryptedObject = encryptedData;
                var formatter = new BinaryFormatter();
                using (var stream = new MemoryStream())
                {
                    formatter.Serialize(stream, encryptedObject);
                    var data = stream.ToArray();

                    bool success = Steamworks.SteamRemoteStorage.FileWrite(fileName, data, data.Length);
                    Debug.Log("Steam Save Success: " + success.ToString());
                }
            }
            else
            {
                CreateFolderIfNotFound("Saves");//Make sure the file's directory is stored.
                // A relative path, so it resolves against the process working directory.
                fileName = "Saves\\" + fileName;
                if (HasSaveFile())
                {
                    File.SetAttributes(fileName, FileAttributes.Normal);
                }
                
                string objectString = ObjectToString(obj);
                string encryptedData = EncryptDecrypt.Encrypt(objectString);
                object encryptedObject = encryptedData;
                // FileMode.Create truncates an existing file. This only works once its read-only
                // attribute has been cleared.
                var stream = File.Open(fileName, FileMode.Create, FileAccess.ReadWrite);
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, encryptedObject);
                stream.Close();
                // Leaves the file read-only until the next save or load clears the attribute
                // again.
                File.SetAttributes(fileName, FileAttributes.ReadOnly);
            }
        }
        catch (System.Exception e)
        {
            // Failures are only logged, and the caller gets no signal.
            Debug.LogError("Failed to serialize object to file " + fileName + " because " + e.ToString());
        }
    }
    
    ///<summary>
    ///Loads an object from file. 
    ///The file's location will be in //gameRootPath//Saves//.
    ///</summary>
    public static object LoadFile(string fileName)
    {
        try
        {
            if(SteamManager.Initialized)
            {
                int fileSize = Steamworks.SteamRemoteStorage.GetFileSize(fileName);

                // A size below 1 counts as no save, so null is returned without reading.
                if (fileSize < 1) { return null; }
                
                var data = new byte[fileSize];
                Steamworks.SteamRemoteStorage.FileRead(fileName, data, fileSize);

                var stream = new MemoryStream();
                var formatter2 = new BinaryFormatter();
                stream.Write(data, 0, data.Length);
                // Rewinds after writing, so Deserialize starts at the first byte.
                stream.Seek(0, SeekOrigin.Begin);
                var obj2 = formatter2.Deserialize(stream);
                // If the payload is not a string this cast throws, and the catch below returns
                // null.
                var encryptedData = (string)obj2;
                string decryptedData = EncryptDecrypt.Decrypt(encryptedData);

                object objectConversion = StringToObject(decryptedData);

                return objectConversion;
            }
            else
            {
                CreateFolderIfNotFound("Saves");//Make sure the file's directory is stored.
                fileName = "Saves\\" + fileName;

                File.SetAttributes(fileName, FileAttributes.Normal); //Don't want a readonly error here
                // An empty file counts as no save and gives null.
                var stream = File.Open(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                var formatter = new BinaryFormatter();
                if (stream.Length > 0)
                {
                    object obj = formatter.Deserialize(stream);
                
                    // The stream is closed and read-only is restored before decoding, so a failure
                    // in decoding leaves the file in its usual state.
                    stream.Close();
                    File.SetAttributes(fileName, FileAttributes.ReadOnly);
                    var encryptedData = (string)obj;
                    string decryptedData = EncryptDecrypt.Decrypt(encryptedData);

                    object objectConversion = StringToObject(decryptedData);

                    return objectConversion;
                }
                else
                {
                    return null;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Failed to deserialize object to file " + fileName + " because " + e.ToString());
            return null;
        }
    }
    
    public static bool HasSaveFile()
    {
        // Always checks the single fixed slot file name.
        return DoesFileExist("APS-SaveSlot1.dat");
    }

    ///<summary>
    ///Checks if the passed file exists in //gameRootPath//Saves//
    ///</summary>
    public static bool DoesFileExist(string fileName)
    {
        try
        {
            if(SteamManager.Initialized)
            {
                if(Steamworks.SteamRemoteStorage.FileExists(fileName))
                {
                    return true;
                }
                return false;
            }
            else
            {
                // Logged on every call while Steam is not available.
                Debug.Log("SteamManager Not Initialized");
                fileName = "Saves\\" + fileName;
                if (File.Exists(fileName))
                {
                    return true;
                }
                return false;
            }
        }
        catch(System.Exception e)
        {
            Debug.LogError("Failed to check if " + fileName + " exists because " + e.ToString());
            return false;
        }
    }

    ///<summary>
    ///Checks if the passed path name exists in //gameRootPath//Saves//
    ///</summary>
    public static bool PathExists(string pathName)
    {
        return Directory.Exists(pathName);
    }

    ///<summary>
    ///Converts the passed object to a string.
    ///</summary>
    public static string ObjectToString(object obj)
    {
        using (var memoryStream = new MemoryStream())
        {
            new BinaryFormatter().Serialize(memoryStream, obj);
            // Base64 lets the binary bytes travel as text; every 3 bytes become 4 characters.
            return System.Convert.ToBase64String(memoryStream.ToArray());
        }
    }

    ///<summary>
    ///Converts the passed string to an object.
    ///</summary>
    public static object StringToObject(string base64String)
    {
        try
        {
            byte[] bytes = System.Convert.FromBase64String(base64String);
            MemoryStream memoryStream = new MemoryStream(bytes, 0, bytes.Length);
            memoryStream.Write(bytes, 0, bytes.Length);
            // Position is reset so Deserialize reads from the first byte.
            memoryStream.Position = 0;
            return new BinaryFormatter().Deserialize(memoryStream);
        }
        catch {
            return false; }
    }

    ///<summary>
    ///Deletes game save file. Do this for hard resets.
    ///</summary>
    public static void DeleteSave()
    {
        // Only the fixed slot file is deleted, and nothing happens when it does not exist.
        if(HasSaveFile())
        {
            try
            {
                if(SteamManager.Initialized)
                {
                    Steamworks.SteamRemoteStorage.FileDelete("APS-SaveSlot1.dat");
                }
                else
                {
                    File.Delete("Saves\\APS-SaveSlot1.dat");
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Failed to delete file game save because " + e.ToString());
            }
        }
    }

    ///<summary>
    ///Writes the passed content to a text file in //gameRootPath//
    ///Good for debugging with exe builds.
    ///</summary>
    public static void WriteToTextFile(string fileName, string content)
    {
        try
        {
            // Appends .txt and overwrites any file with that name.
            File.WriteAllText(fileName + ".txt", content);
        }
        catch (System.Exception e)
        {
            Debug.LogError("Failed to write text to file to " + fileName + ".txt because " + e.ToString());
        }
    }

    ///<summary>
    ///Creates a folder call pathName in the //gameRootPath//
    ///</summary>
    public static void CreateFolderIfNotFound(string pathName)
    {
        // A failure to create the folder is only logged, and the later File call then fails and is
        // caught by its own handler.
        if (PathExists(pathName) == false)
        {
            try
            {
                Directory.CreateDirectory(pathName);
            }
            catch (System.Exception e)
            {
                Debug.LogError("Failed to create folder at path " + pathName + " because " + e.ToString());
            }
        }
    }
    #endregion
}
