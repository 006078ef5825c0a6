/*
 * Maps integer indices to sound-type names through one static table that is fixed in size. GetKey
 * returns the name at an index, or an empty string when the index is out of range, and HasKey
 * applies the same bounds check without the lookup.
 */
using System;
using UnityEngine;

namespace PhysSound
{
  public class PhysSoundTypeList
  {
    /// <summary>
    /// An entry's position is its key, so inserting or reordering entries changes what existing
    /// indices return. With 59 entries, the valid indices run from 0 to 58.
    /// </summary>
    public static String[] PhysSoundTypes = {
      "Hard",
      "Soft",
      "Other",
      "__TileFloor",
      "__WoodFloor",
      "__LeatherSofa",
      "__CarpetFloor",
      "__Desk",
      "__Freezer",
      "__Scale",
      "__Workbench",
      "__WoodDoor",
      "__Wall",
      "_small_knife",
      "_big_knife",
      "_butcher_knife",
      "_saw",
      "_hammer",
      "_icon",
      "_key",
      "_keycard",
      "_calculator",
      "_cardboard_box",
      "_bucket",
      "_egg_carton",
      "_A4box",
      "_suitcase",
      "_pallet",
      "_trashbag",
      "_sausage",
      "_steak",
      "_fridge_door",
      "_folder",
      "__MetalFloor",
      "_crank",
      "_detonator_T",
      "_light_bulb",
      "_pipe",
      "_metal_cup",
      "_metal_dish",
      "_metal_dish_small",
      "_toolbox",
      "_small_wooden_stool",
      "_big_hammer",
      "_wand",
      "_water_bottle",
      "_wooden_horse",
      "_rubber_ball",
      "_stone",
      "_nail",
      "_dish",
      "_glass",
      "_concrete",
      "_CarpetFloorWood",
      "_CarpetFloorTile",
      "_jar",
      "_book",
      "_candle",
      "_bussinessCards",
    };

    public static string GetKey(int index)
    {
      // For example, GetKey(59) and GetKey(-1) both return an empty string, while GetKey(0)
      // returns "Hard".
      if (index >= PhysSoundTypes.Length || index < 0)
      {
        return string.Empty;
      }

      return PhysSoundTypes[index];
    }

    /// <summary>
    /// Uses the same bounds as GetKey, so this returns true exactly when GetKey would return a
    /// table entry rather than the empty string.
    /// </summary>
    public static bool HasKey(int index) => index < PhysSoundTypes.Length && index >= 0;
  }
}
