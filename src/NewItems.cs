/*
 * Decides which feed items are new: an item counts as new when its publication date is later than
 * the last-use time read from the current user's registry. SetUsedOnDates must run before the
 * checks, since it loads that earlier time into memory and then stamps the registry with the
 * current time for the next session.
 */
using System;
using Rss;
using Microsoft.Win32;
using System.Collections;


namespace EGISGatewayAddIn
{
    public static class NewItems
    {
        private const string REG_KEY_USED = @"Software\\PRIVONOR\SELLANO EGIS Gateway\Used";
        private const string REG_KEY_VALUE_NAME_LAST_USED = @"LastUsedDate";

        /// <summary>
        /// Stays DateTime.MinValue until SetUsedOnDates runs, so before then any item dated later
        /// than that counts as new.
        /// </summary>
        private static DateTime m_LastUsedDate;
        
        public static ArrayList GetNewItemsFromChannel(RssChannel Channel)
        {
            ArrayList NewItems = new ArrayList();
            if (Channel == null) return NewItems;

            foreach (RssItem item in Channel.Items)
            {
                bool IsNew = IsNewItem(item);
                if (IsNew) NewItems.Add(item);
            }

            return NewItems;
        }

        public static bool IsNewItem(RssItem item)
        {
            DateTime PubDate = item.PubDate;
            DateTime LastUsedDate = GetDateOfLastUsed();
            // Strictly later: an item published exactly at the last-use time is not new.
            bool IsNew = DateTime.Compare(PubDate, LastUsedDate) > 0;

            return IsNew;
        }

        public static string GetPubDateStringDateOnly(RssItem item)
        {
            DateTime PubDate = item.PubDate;
            String DateString = "";
            // DateTime.MinValue marks an unset date and yields an empty string.
            if (PubDate != DateTime.MinValue) DateString = PubDate.ToString("d"); //Date Only in Short Format
            return DateString;
        }

        public static void SetUsedOnDates()
        {
            m_LastUsedDate = GetLastUsedDateFromRegistry();
            SetLastUsedDateInRegistry();
        }

        public static DateTime GetDateOfLastUsed()
        {
            return m_LastUsedDate;
        }

        private static void SetLastUsedDateInRegistry()
        {

            try
            {
                RegistryKey key = Registry.CurrentUser.CreateSubKey(REG_KEY_USED);
                key.SetValue(REG_KEY_VALUE_NAME_LAST_USED, DateTime.Now.ToString());
                key.Close();
            }
            catch { } //prevent failures
        }

        private static DateTime GetLastUsedDateFromRegistry()
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(REG_KEY_USED);
            DateTime date;
            try
            {
                string RegDate = (string)key.GetValue(REG_KEY_VALUE_NAME_LAST_USED);
                // A missing key or value, or unparsable text, lands in the catch and yields 1
                // January 1900, so every item dated after 1900 then counts as new.
                date = DateTime.Parse(RegDate);
            }
            catch //prevent failures
            {
                date = DateTime.Parse("1/1/1900");
            }
            if (key != null) key.Close();
            return date;

        }

    }
    
}
