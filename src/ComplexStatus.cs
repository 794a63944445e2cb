/*
 * Tracks a set of named actions in progress and turns them into one status string for display.
 * StartAction and EndAction update the set and return the new string. The actions are listed in
 * start order, joined by " and " and ending with "...", or the string is READY_STATUS when none
 * remain.
 */
using System;
using System.Collections;

namespace EGISGatewayAddIn
{
    class ComplexStatus
    {
        /// <summary>
        /// Holds each action name at most once, in the order it was first started.
        /// </summary>
        private ArrayList ActionItems = new ArrayList();
        public const string READY_STATUS = "Ready";

        public string StartAction(string ActionName)
        {
            if (ActionItems.Contains(ActionName) == false)
            {
                ActionItems.Add(ActionName);
            }
            return GetCurrentActions();
        }

        public string EndAction(string ActionName)
        {
            if (ActionItems.Contains(ActionName) == true)
            {
                ActionItems.Remove(ActionName);
            }
            return GetCurrentActions();
        }

        public String GetCurrentActions()
        {
            String TemporaryStatus = "";
            bool first_item = true;
            bool found_something = false;
            // With "Loading" then "Saving" started, this builds "Loading and Saving...".
            foreach (String Item in ActionItems)
            {
                found_something = true;
                if (first_item)
                {
                    TemporaryStatus = Item;
                }
                else
                {
                    TemporaryStatus += " and " + Item;
                }
                first_item = false;
            }

            if (found_something)
            {
                TemporaryStatus += "...";
            }
            else
            {
                TemporaryStatus = READY_STATUS;
            }
            return TemporaryStatus;
        }
       
    }

}
