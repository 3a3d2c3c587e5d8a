using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Static holder for the user settings; the settings file is read at most once per run, on the
/// first read of UserData, and rewritten on every assignment.
/// </summary>
public static class Config
{
   // Notifies clients that user data has been changed.
   public delegate void UserConfigChangedHandler(UserConfig config);
   public static event UserConfigChangedHandler OnUserConfigChanged;

   // The default config, loaded or created on the first access.
   private static UserConfig userData;
   public static UserConfig UserData
   {
      get
      {
         // Lazy load, so the file is touched only when a setting is first needed; a later set
         // skips the load entirely.
         if (!IsInitialized)
         {
            // Get or create user config data.
            userData = LoadOrCreateUserConfigData();
            IsInitialized = true;
         }

         return userData;
      }
      set
      {
         // Assign and save user data.
         userData = value;
         IsInitialized = true;
         // The file is written before listeners run, so a handler that reads the file sees the new
         // values.
         SaveUserConfigFile(userData);

         // Notify those who listen to config changes.
         OnUserConfigChanged?.Invoke(userData);
      }
   }

   // Config data is saved in this file with plain text format.
   private static readonly char[] charSeparators = new char[] { '=' };
   private static readonly string ConfigFileName = Path.Combine(Application.persistentDataPath, "UserConfig.ini");

   // Whether the user data has already been loaded or created.
   private static bool IsInitialized = false;

   // Load existing or create new, depending on whether the config file exists.
   private static UserConfig LoadOrCreateUserConfigData()
   {
      UserConfig userConfig;
      if (File.Exists(ConfigFileName) == false)
      {
         // Config file not exists. Create and save default config.
         userConfig = UserConfig.CreateDefault();
         // Writing the defaults right away means the next run takes the load path instead of
         // creating them again.
         SaveUserConfigFile(userConfig);
      }
      else
      {
         // Config file is exists. Load it.
         userConfig = LoadUserConfigFile();
      }

      return userConfig;
   }

   // Writes user data into file.
   private static void SaveUserConfigFile(UserConfig userConfig)
   {
      Type type = typeof(UserConfig);
      // CreateText truncates any existing file, so a failure part-way leaves only the lines
      // written so far.
      using (StreamWriter configTextFile = File.CreateText(ConfigFileName))
      {
         // Write the fields with the "Field = Value" format with public, instance, non-static and non-flattened properties.
         foreach (var field in type.GetFields(System.Reflection.BindingFlags.Public |
                                             System.Reflection.BindingFlags.Instance))
         {
            // Values are written with ToString, so they must round-trip through Convert.ChangeType
            // on load; a type with no such conversion breaks loading.
            configTextFile.WriteLine("{0} = {1}", field.Name, field.GetValue(userConfig));
         }
      }
   }

   // Read user data by reading file.
   private static UserConfig LoadUserConfigFile()
   {
      Type type = typeof(UserConfig);   // Reflection type for fields.
      // Starting from defaults means fields missing from the file, or lines that fail to match,
      // keep their default values.
      object instance = UserConfig.CreateDefault(); // Create a config instance as an object base.
      using (StreamReader configTextFile = File.OpenText(ConfigFileName))
      {
         while (configTextFile.Peek() >= 0)  // Read while there's something to read.
         {
            // Get a "Field = Value" line and split it by '=' character.
            string configLine = configTextFile.ReadLine();
            // A value that itself holds '=' splits into more than two parts and the line is
            // skipped; an empty value gives one part and is skipped too.
            string[] keyAndValue = configLine.Split(charSeparators, StringSplitOptions.RemoveEmptyEntries);

            // We're need two values in splitted string.
            if (keyAndValue.Length == 2)
            {
               // Get fieldInfo from type by field name with public, instance, non-static and non-flattened properties.
               var fieldInfo = type.GetField(keyAndValue[0].Trim(),
                                             System.Reflection.BindingFlags.Public |
                                             System.Reflection.BindingFlags.Instance);

               // If there's a fiedInfo object then change value to converted.
               if (fieldInfo != null)
               {
                  // Convert.ChangeType throws on a value it cannot parse, such as "abc" for an
                  // int, and that aborts the whole load.
                  object convertedObject = Convert.ChangeType(keyAndValue[1].Trim(), fieldInfo.FieldType);
                  if (convertedObject != null)
                  {
                     // Update fields ny their values. (Fields that aren't in this file are not updated, just the default value remains.)
                     fieldInfo.SetValue(instance, convertedObject);
                  }
               }
            }
         }
      }
      // UserConfig is unboxed here; if it is a struct, the boxed instance is what made SetValue
      // changes stick.
      return (UserConfig)instance;
   }
}
