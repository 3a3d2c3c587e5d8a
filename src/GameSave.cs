using System;
using System.IO;
using UnityEngine;

public static class GameSave
{
   // Notifies clients that user game save has been changed.
   public delegate void UserGameSaveChangedHandler(UserGameSave gameSave);
   public static event UserGameSaveChangedHandler OnUserGameSaveChanged;

   // The default game save, loaded or created on the first access.
   private static UserGameSave userData;
   public static UserGameSave UserData
   {
      get
      {
         if (!IsInitialized)
         {
            // Get or create user config data.
            userData = LoadOrCreateUserGameSaveData();
            IsInitialized = true;
         }

         return userData;
      }
      set
      {
         // Assign and save user data.
         userData = value;
         IsInitialized = true;
         SaveUserGameSaveFile(userData);

         // Notify those who listen to config changes.
         OnUserGameSaveChanged?.Invoke(userData);
      }
   }

   // Game data is saved in a binary file within a specific folder.
   private static readonly string GameSaveFolder = Path.Combine(Application.persistentDataPath, "UserSaves");
   private static readonly string GameSaveFileName = "UserGameSave.dat";
   private static readonly string GameSaveFullPath = GameSaveFolder + Path.DirectorySeparatorChar + GameSaveFileName;

   // Check if user data is initialized. Therefore, the consumer can change this data at runtime, and this value is can be changed by them too.
   private static bool IsInitialized = false;

   /// <summary>
   /// After a delete, the next read of UserData writes a fresh default save.
   /// </summary>
   public static void DeleteGameSave()
   {
      File.Delete(GameSaveFullPath);
      IsInitialized = false;
   }

   // Load existing or create new, depending on whether the game save file exists.
   private static UserGameSave LoadOrCreateUserGameSaveData()
   {
      UserGameSave userGameSave;
      if (File.Exists(GameSaveFullPath) == false)
      {
         // Config file not exists. Create and save default config.
         userGameSave = UserGameSave.CreateDefault();
         SaveUserGameSaveFile(userGameSave);
      }
      else
      {
         // Config file is exists. Load it.
         userGameSave = LoadUserGameSaveFile();
      }

      return userGameSave;
   }

   // Writes user data into file.
   private static void SaveUserGameSaveFile(UserGameSave userGameSave)
   {
      // Create into appropriate folder if not exist.
      if (!Directory.Exists(GameSaveFolder))
      {
         Directory.CreateDirectory(GameSaveFolder);
      }

      // Write in binary format.
      using (var binaryWriter = new BinaryWriter(File.Create(GameSaveFullPath)))
      {
         // The header always takes the current version, whatever is in userGameSave.Version.
         binaryWriter.Write(UserGameSave.CurrentVersion);
         // Layout for version 100: ushort version, ushort level, uint best score, 8 bytes in all,
         // little-endian.
         binaryWriter.Write(userGameSave.CurrentLevel);
         binaryWriter.Write(userGameSave.BestScore);
      }
   }

   // Read user data by reading file.
   private static UserGameSave LoadUserGameSaveFile()
   {
      var userGameSave = UserGameSave.CreateDefault();
      using (var binaryReader = new BinaryReader(File.OpenRead(GameSaveFullPath)))
      {
         try
         {
            // Read the save header data at first. (for version info)
            userGameSave.Version = binaryReader.ReadUInt16();
            // Any other version keeps the defaults for level and score but carries the version read
            // from the file.
            if (userGameSave.Version == UserGameSave.CurrentVersion)
            {
               ReadVersion100(binaryReader, ref userGameSave);
            }
         }
         catch (EndOfStreamException)
         {
            // A save cut short, e.g. by an interrupted write, keeps the defaults for what it lacks.
         }
      }

      return userGameSave;
   }

   // Read a save data with version 100, current version.
   private static void ReadVersion100(BinaryReader reader, ref UserGameSave userGameSave)
   {
      // A file shorter than 8 bytes makes these reads throw EndOfStreamException; the caller
      // keeps the defaults then.
      userGameSave.CurrentLevel = reader.ReadUInt16();
      userGameSave.BestScore = reader.ReadUInt32();
   }
}
