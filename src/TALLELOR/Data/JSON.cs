/*
 * Loads the category and pump catalogue from a JSON file in streaming assets on the first read of
 * data, then answers lookups by part number. JsonUtility fills the public fields of JSON, Category
 * and Pump by name, so those field names must match the keys in the file. A part-number lookup
 * scans every category and every pump within it without stopping at a match, so when a part number
 * appears more than once, the last one wins.
 */
using System.Collections.Generic;
using UnityEngine;
using Zalrarix;

namespace TALLELOR.Data
{
  [System.Serializable]
  public class JSON
  {
    //====================================================
    // Private data
    //====================================================
    private static JSON                   _data       = null;

    //====================================================
    // Public data
    //====================================================
    public static JSON data
    {
      get
      {
        // A failed load leaves _data null, so every later read of data tries the file again and
        // logs the error again.
        if (_data == null)
        _data = LoadFromStreamingAssets("TALLELOR/JSON/Scenes/Category.json");

        return _data;
      }
    }


    public List<Category>                 categories;


    //====================================================
    // File loading
    //====================================================
    private static JSON LoadFromStreamingAssets(string path)
    {
      try
      {
        byte[] bytes                      = Zalrarix.Filef.LoadFileFromStreamingAssetsAsBytes(path);
        // The bytes are decoded as UTF-8 before parsing. Any exception from reading or parsing is
        // logged by its message only and becomes a null result.
        return JsonUtility.FromJson<JSON>(System.Text.Encoding.UTF8.GetString(bytes));
      }
      catch (System.Exception e)
      {
        Debug.LogError(e.Message);
        return null;
      }
    }


    //====================================================
    // Part pump retrieval
    //====================================================
    public Pump GetPumpByPartNumber(string partNumber)
    {
      Pump temp = null;

      //------------------------------------------------------
      // Loop through each menu
      //------------------------------------------------------
      int length = categories.Count;
      // There is no break, so a later category's match overwrites an earlier one: a part found in
      // categories 0 and 2 returns category 2's pump.
      for (int i = 0; i < length; ++i)
      {
        Pump p = categories[i].GetPumpByPartNumber(partNumber);

        if (p != null)
        temp = p;
      }

      return temp;
    }

    /// <summary>
    /// Returns the last category whose pumps hold the part number, matched the same way as
    /// GetPumpByPartNumber, or null when none does.
    /// </summary>
    public Category GetCategoryByPartNumber(string partNumber)
    {
      Category temp = null;

      int length = categories.Count;
      for (int i = 0; i < length; ++i)
      {
        if (categories[i].GetPumpByPartNumber(partNumber) != null)
        temp = categories[i];
      }

      return temp;
    }

    public int[]                          categoriesOrder = new int[0];

    //====================================================
    // Categories
    //====================================================
    [System.Serializable]
    public class Category
    {
      public Pump GetPumpByPartNumber(string partNumber)
      {
        Pump temp = null;

        int length = pumps.Count;
        for (int j = 0; j < length; ++j)
        {
          // This is an exact, case-sensitive comparison. An empty partNumber matches pumps whose
          // partNumber was left at its empty default.
          if (partNumber == pumps[j].partNumber)
          temp = pumps[j];
        }

        return temp;
      }



      public string name                            = "";

      public string pumpListName                    = "";

      public string description                     = "";

      public string texture                         = "";

      public string previewName                     = "";

      public string previewDescription              = "";

      public List<Pump>               pumps               = new List<Pump>();
    }

    [System.Serializable]
    public class Pump
    {
      public string name                            = "";

      public string pumpListName                    = "";

      public string description                     = "";

      public string texture                         = "";

      public string partViewTitle                   = "";

      public string partNumber                      = "";

      public bool bExitToCategoryFromPart             = true;
      public bool bShowPartNumber                     = true;
    }
  }
}
