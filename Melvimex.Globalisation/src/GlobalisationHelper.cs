/*
 * Static lookups and updates for country, region, district and street-type rows, each call opening
 * its own DatabaseDataContext through GetDbContext. Four lookups catch every exception and return
 * an empty list or null, so callers cannot tell a failure from no data. GetStreetTypes,
 * InsertDistrict and the two update methods do not catch, so database errors reach the caller. The
 * update methods load the stored row by key, copy values onto it and submit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvimex.ExtensionMethods;

namespace Melvimex.Globalisation
{
    public static class GlobalisationHelper
    {
        /// <summary>
        /// Shared by every caller in the process; while null or empty, GetDbContext falls back to
        /// the context's parameterless constructor.
        /// </summary>
        private static string connectionString;
        public static string ConnectionString { get { return connectionString; } set { connectionString = value; } }

        private static DatabaseDataContext GetDbContext()
        {
            return string.IsNullOrEmpty(connectionString) ? new DatabaseDataContext() : new DatabaseDataContext(connectionString);
        }



        /// <summary>
        /// Gets the list of All Countries
        /// </summary>
        /// <returns>CountryInfo rowset</returns>
        public static List<CountryInfo> GetCountryList()
        {
            try
            {
                var dc = GetDbContext();
                // Disabled countries are left out, and the list is sorted by name.
                return dc.CountryInfos.Where(country => country.IsDisabled == false).OrderBy(country => country.CountryName).ToList();
            }
            catch
            {
                return new List<CountryInfo>();
            }
        }

        /// <summary>
        /// Gets information about Country by Country Code
        /// </summary>
        /// <param name="countryCode">Country code, 2 or 3 letter</param>
        /// <returns>Row of Country info data</returns>
        public static CountryInfo GetCountryByCode(string countryCode)
        {
            try
            {
                var dc = GetDbContext();
                // The code is compared as passed: unlike GetRegion, it is not upper-cased first,
                // and a disabled country yields null.
                return dc.CountryInfos.Where(country => country.IsDisabled == false && country.CountryCode == countryCode).FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Gets information about Region within Country
        /// </summary>
        /// <param name="countryCode">Code of the Country</param>
        /// <param name="regionName">Any of Region name or region code (e.g. New South Wales, VIC).</param>
        /// <returns>Row of Region or null</returns>
        public static RegionInfo GetRegion(string countryCode, string regionName)
        {
            try
            {
                // A null argument throws here, and the catch below turns that into a null result.
                countryCode = countryCode.ToUpper();
                regionName = regionName.ToUpper();
                var dc = GetDbContext();
                // The country match runs in the database; the region rows are then matched in
                // memory, case-insensitively, on name or code. For example, "vic" becomes "VIC"
                // and matches a row whose RegionCode is "Vic".
                var regions = dc.RegionInfos.Where(r=>r.CountryCode == countryCode).ToList();
                return regions.Where(r=>r.RegionName.ToUpper() == regionName || (r.RegionCode != null && r.RegionCode.ToUpper() == regionName)).FirstOrDefault();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static List<DistrictInfo> GetDistrictsByPostCode(string countryCode, string postCode)
        {
            try
            {
                var dc = GetDbContext();
                // The country is checked through each district's RegionInfo association, because
                // districts are matched on their region's country.
                return dc.DistrictInfos.Where(p => p.PostalCode == postCode && p.RegionInfo.CountryCode == countryCode).ToList();
            }
            catch
            {
                return new List<DistrictInfo>();
            }

        }

        public static DistrictInfo InsertDistrict(DistrictInfo pc)
        {
            var dc = GetDbContext();
            dc.DistrictInfos.InsertOnSubmit(pc);
            dc.SubmitChanges();
            return pc;
        }
        /// <summary>
        /// Gets the list of All Street Types
        /// </summary>
        /// <returns>StreetType rowset</returns>
        public static List<StreetType> GetStreetTypes()
        {
            var dc = GetDbContext();
            return dc.StreetTypes.OrderBy(s=>s.Type).ToList();
        }

        public static CountryInfo UpdateCountry(CountryInfo country)
        {
            var dc = GetDbContext();
            CountryInfo cntr = dc.CountryInfos.Where(c => c.CountryCode == country.CountryCode).FirstOrDefault();
            
            // If no stored row has that code, nothing is written and the caller gets null.
            if (cntr == null)
                return null;     

            // The copy goes onto the row this context tracks, so SubmitChanges sees it as a
            // change. The key and association names are passed along with the source object.
            cntr.CopyPropertiesFrom(country, "CountryCode", "RegionInfos");
            dc.SubmitChanges();
            return cntr;
        }
        public static RegionInfo UpdateRegion(RegionInfo region)
        {
            var dc = GetDbContext();
            // Rows are matched on RegionID, so the passed region must carry the ID of an existing
            // row, or null is returned.
            RegionInfo reg = dc.RegionInfos.Where(c => c.RegionID == region.RegionID).FirstOrDefault();
            
            if (reg == null)
                return null;     

            reg.CopyPropertiesFrom(region, "RegionID", "CountryInfo", "DistrictInfos");
            dc.SubmitChanges();
            return reg;
        }
    }
}
