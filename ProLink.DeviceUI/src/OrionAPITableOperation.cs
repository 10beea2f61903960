/*
 * Maps the chosen API chapter table and API units to a CTL table type on the widget. When
 * APIChapterATables or APIUnits is hot, Execute reads the chapter value and picks one of three
 * fixed dictionaries by the APIUnits value (90, 92 or 104). It searches that dictionary by value
 * and sets API2540CTLTableType to the key of the match, marking it hot only if a match was found.
 * It always returns true.
 */
using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;
namespace ProLink.DeviceUI
{
    public class OrionAPITableOperation : OperationBase, IOperation
    {
        public OrionAPITableOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            
            DataItem chapterA = _DeviceWidget.GetItem("APIChapterATables");
            DataItem APIUnits = _DeviceWidget.GetItem("APIUnits");
            bool isMatched = false;
            // Either item being hot triggers the mapping; with neither hot the method changes
            // nothing.
            if ((chapterA != null && chapterA.IsHot) || (APIUnits != null && APIUnits.IsHot))
            {
                int deriveChapterA = Convert.ToInt16(chapterA.Value);
                // Chapter values 21 and 5 also set DensityUnitCode to 90 on the widget, without
                // marking it hot.
                if(deriveChapterA==21||deriveChapterA==5)
                {
                   _DeviceWidget.SetValue("DensityUnitCode", 90); 
                }
                // Each table maps a CTL table type (key) to a chapter value (value); lookups
                // search by value, so the key is the result.
                Dictionary<int, int> ChapterAbT2540OilType = new Dictionary<int, int>();
                ChapterAbT2540OilType.Add(49, 01);
                ChapterAbT2540OilType.Add(50, 02);
                ChapterAbT2540OilType.Add(68, 03);
                ChapterAbT2540OilType.Add(51, 04);
                ChapterAbT2540OilType.Add(53, 05);
                ChapterAbT2540OilType.Add(69, 21);

                Dictionary<int, int> dTwoFiveFourThreeT2540fType = new Dictionary<int, int>();
                dTwoFiveFourThreeT2540fType.Add(81, 01);
                dTwoFiveFourThreeT2540fType.Add(82, 02);
                dTwoFiveFourThreeT2540fType.Add(100, 03);
                dTwoFiveFourThreeT2540fType.Add(83, 04);

                Dictionary<int, int> dTwoFiveFourFiveT2540fType = new Dictionary<int, int>();
                dTwoFiveFourFiveT2540fType.Add(17, 01);
                dTwoFiveFourFiveT2540fType.Add(18, 02);
                dTwoFiveFourFiveT2540fType.Add(36, 03);
                dTwoFiveFourFiveT2540fType.Add(19, 04);

                // Example: APIUnits 90 with chapter 4 finds the pair (51, 4) and sets
                // API2540CTLTableType to 51. An APIUnits value other than 90, 92 or 104, or a
                // chapter with no matching value, sets nothing.
                if (Convert.ToInt16(APIUnits.Value) == 90)
                {
                    foreach (KeyValuePair<int, int> keyValue in ChapterAbT2540OilType)
                    {
                        if (keyValue.Value == Convert.ToInt16(chapterA.Value))
                        {
                            _DeviceWidget.SetValue("API2540CTLTableType", keyValue.Key);
                            isMatched = true;
                        }
                    }
                }
                if (Convert.ToInt16(APIUnits.Value) == 92)
                {
                    foreach (KeyValuePair<int, int> keyValue in dTwoFiveFourThreeT2540fType)
                    {
                        if (keyValue.Value == Convert.ToInt16(chapterA.Value))
                        {
                            _DeviceWidget.SetValue("API2540CTLTableType", keyValue.Key);
                            isMatched = true;
                        }
                    }
                }
                if (Convert.ToInt16(APIUnits.Value) == 104)
                {
                    foreach (KeyValuePair<int, int> keyValue in dTwoFiveFourFiveT2540fType)
                    {
                        if (keyValue.Value == Convert.ToInt16(chapterA.Value))
                        {
                            _DeviceWidget.SetValue("API2540CTLTableType", keyValue.Key);
                            isMatched = true;
                        }
                    }
                }

                // Only a successful lookup marks the CTL item hot; an unmatched combination leaves
                // its hot state unchanged.
                if (isMatched == true)
                {
                    _DeviceWidget.SetHotItem("API2540CTLTableType");
                }
            }
            return true;
        }

    }
}
