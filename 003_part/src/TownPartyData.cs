/*
 * Changes which party holds a town according to the game date. TownsToChange is a flat table read
 * in groups of four, and UpdateParty applies every group for the town's area whose month and year
 * have been reached. TownPartyData declares the same four fields as a record.
 */
using UnityEngine;
[System.Serializable]
public class TownPartyData
{
    public int area;
    public int month;
    public int year;
    public Party party;
}
[System.Serializable]
public class TownsParty
{
    /// <summary>
    /// Each group is area, month, year and party, boxed as int, int, int and eParty. The unboxing
    /// casts in UpdateParty need exactly these types.
    /// </summary>
    [System.NonSerialized]
    public static object[] TownsToChange = new object[]{ 
        159, 7, 1776, eParty.usa,
        152, 7, 1776, eParty.usa,
        155, 7, 1776, eParty.usa, 
        153, 7, 1776, eParty.usa, 
        156, 7, 1776, eParty.usa, 
        157, 7, 1776, eParty.usa, 
        158, 7, 1776,eParty.usa, 
        195, 7, 1776, eParty.usa,
        196, 7, 1776, eParty.usa,
        116, 9, 1778, eParty.french,
        121, 9, 1778, eParty.french,
        191, 11, 1781, eParty.spain,
        113, 4, 1793, eParty.british,
        104, 3, 1781, eParty.british,
        121, 4, 1794, eParty.british, 
        121, 12, 1794, eParty.french,
        121, 1, 1810, eParty.british, 
        121, 1, 1817, eParty.french,
        131, 5, 1795, eParty.french,
        133, 5, 1795, eParty.french,
        142, 5, 1795, eParty.french, 
        145, 5, 1795, eParty.french, 
        190, 4, 1803, eParty.usa, 
        194, 4, 1803, eParty.usa, 
        193, 4, 1803, eParty.usa, 
        192, 4, 1803, eParty.usa, 
        191, 4, 1803, eParty.usa,
        134, 1, 1804, eParty.haiti,
        135, 1, 1804, eParty.haiti,
        144, 1, 1804, eParty.haiti,
        101, 1, 1811, eParty.venezuela,
        102, 1, 1811, eParty.venezuela,
        110, 1, 1811, eParty.venezuela,
        111, 1, 1811, eParty.venezuela,
        119, 1, 1811, eParty.venezuela,
        107, 1, 1819, eParty.colombia,
        105, 1, 1819, eParty.colombia,
        106, 1, 1819, eParty.colombia,
        175, 1, 1819, eParty.colombia,
        184, 1, 1821, eParty.mexico,
        181, 1, 1821, eParty.mexico,
        182, 1, 1821, eParty.mexico,
        187, 1, 1821, eParty.mexico,
        183, 1, 1821, eParty.mexico, 
        199, 1, 1821, eParty.mexico,
        198, 1, 1821, eParty.mexico,
        174, 12, 1821, eParty.panama,
        176, 12, 1821, eParty.panama,
        142, 12, 1821, eParty.dominican, 
        145, 12, 1821, eParty.dominican,
        133, 12, 1821, eParty.dominican,
        131, 12, 1821, eParty.dominican, 
    };
    /// <summary>
    /// Rows are applied in table order, so the last row reached for an area decides the party. For
    /// example, area 121 in June 1794 matches 9/1778 french and 4/1794 british but not 12/1794, so
    /// it ends british.
    /// </summary>
    public static void UpdateParty(Location l)
    {
        for(int i = 0; i < TownsToChange.Length; i += 4)
        {
            int area = (int)TownsToChange[i];
            if(area == l.area)
            {
                int year = (int)TownsToChange[i + 2];
                int month = (int)TownsToChange[i + 1];
                // Year is compared first, and month only matters within the same year; the change
                // month itself counts as reached.
                if( GameDate.year > year 
                    || (GameDate.year == year && GameDate.month >= month)
                  )
                {
                    l.ChangeTownParty((eParty)TownsToChange[i+3]);
                }
            }
        }
    }
}
