/*
 * Extension methods on AppMode: one reports whether a mode is one of the two inventory modes, and
 * the other maps a mode to a short display label.
 */
using System;
using System.Linq;

namespace ValneNex.ApplicationProgram
{
    static class AppModeExtension
    {
        public static bool IsInventoryMode(this AppMode mode)
        {
            if (mode == AppMode.InventoryWithDB) return true;
            if (mode == AppMode.InventoryWithoutDB) return true;
            return false;
        }

        public static string GetName(this AppMode mode)
        {
            // Any mode the switch does not list keeps this default label; both master/slave modes
            // share a single label.
            String str = "Customized Application";
            switch (mode)
            {
                case AppMode.OnetimeMasterSlave:
                case AppMode.ContinuousMasterSlave:
                    str = "Master/Slave";
                    break;
                case AppMode.PickBin:
                    str = "Pick/Bin";
                    break;
                case AppMode.DBLookup:
                    str = "DB Lookup";
                    break;
                case AppMode.InventoryWithoutDB:
                    str = "Inventory W/O DB";
                    break;
                case AppMode.InventoryWithDB:
                    str = "Inventory W/ DB";
                    break;
            }

            return str;
        }
    }
}
