/*
 * Value type holding a save's format version, current level and best score; defaults start at
 * level 1 with score 0.
 */
using System;

public struct UserGameSave
{
   public static readonly ushort CurrentVersion = 100;

   public ushort Version;
   public ushort CurrentLevel;
   public uint BestScore;

   public static UserGameSave CreateDefault()
   {
      return new UserGameSave
      {
         Version = CurrentVersion,
         CurrentLevel = 1,
         BestScore = 0
      };
   }
}
