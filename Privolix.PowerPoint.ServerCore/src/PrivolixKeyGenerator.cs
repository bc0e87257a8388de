/*
 * Checks a product key against a user name and product codes and extracts its expiration terms.
 * VerifyKey turns the key text into a Guid, then into a BitVector128 that is cut into 25
 * consecutive 5-bit sections. The last two sections hold a key version and the cleaned name
 * length. The name length seeds a permutation that maps the other 23 sections onto a data-point
 * array at fixed positions. Those data points are compared against characters, a hash and a sum of
 * the name and the product codes, and any exception makes the check fail.
 */
using System;
using System.Text.RegularExpressions;
using System.Text;
using System.Collections.Specialized;

namespace Privolix.PowerPoint.ServerCore
{
    public class PrivolixKeyGenerator
    {
        #region Constants

        /// <summary>
        /// Matches whitespace, non-word characters and digits; letters and underscores survive
        /// cleaning.
        /// </summary>
        private const string STR_RegexCleanUserName = @"[\s\W\d]";

        private const short SHT_FiveSectionCount = 25;
        private const ushort SHRT_KeyVersion = 0;



        /// <summary>
        /// Sections 0 to 22 carry data, section 23 holds the key version and section 24 holds the
        /// name length.
        /// </summary>
        private const Int16 SHT_AvailableSectionCount = SHT_FiveSectionCount - 2; //Two are reserved, one for the key version, and one for the user name length
        private const int INT_MagicNumber = 42;
        private const int INT_BaseYear = 2008;
        private const short SHRT_FiveBits = 31;
        private const short SHRT_ThreeBits = 7;

        private const int INT_DataPositionUserNameHashMod = 2;
        private const int INT_DataPositionProductCode = 3;
        private const int INT_DataPositionExpireMonth = 4;
        private const int INT_DataPositionFirstChar = 6;
        private const int INT_DataPositionExpireDay1 = 10;
        private const int INT_DataPositionUserNameThirdChar = 11;
        private const int INT_DataPositionSubProductCode = 12;
        private const int INT_DataPositionUserNameSecondChar = 13;
        private const int INT_DataPositionUserNameSumMod = 15;
        private const int INT_DataPositionExpireDay2 = 16;
        private const int INT_DataPositionExpireType = 17;
        private const int INT_DataPositionExpireYear = 21;

        #endregion

        public enum ExpirationType : short
        {
            None = 0,
            Uses = 1,
            Days = 2,
            Date = 3
        }

        #region Public Methods


        public static string CleanUserName(string userName)
        {
            Regex cleanUp = new Regex(STR_RegexCleanUserName);
            // For example, "jo smith 2" becomes "JOSMITH".
            return (cleanUp.Replace(userName, string.Empty).ToUpper());
        }


        public static Guid GetGuidFromKeyString(string key)
        {
            const int GREATEST_LETTER_GLYPH_VALUE = 71;
            Regex nonHex = new Regex(@"\W");
            // Strips dashes, spaces and other non-word characters, leaving letters, digits and
            // underscores.
            key = nonHex.Replace(key.ToUpper(), string.Empty);
            StringBuilder buildNumber = new StringBuilder();
            foreach (char c in key)
            {
                // Codes from 71 ('G') upward, including letters G to Z and '_', are replaced with
                // '0', so only hex digits remain.
                if (c >= GREATEST_LETTER_GLYPH_VALUE)
                    buildNumber.Append('0');
                else
                    buildNumber.Append(c);
            }
            // The Guid constructor throws unless the result is in a format it accepts, such as
            // exactly 32 hex digits; VerifyKey catches that and fails.
            return new Guid(buildNumber.ToString());
        }



        public static int GetStringHashCode(string target)
        {
            int hash = 0;
            for (int i = 0; i < target.Length; i++)
                hash += target[i] * (i + 1) * target.Length;
            return hash;
        }

        public static int GetStringSum(string target)
        {
            int sum = 0;
            for (int i = 0; i < target.Length; i++)
                sum += target[i];
            return sum;
        }

        #endregion

        #region Private Methods

        private static int GetSectionValue(int seedPosition, BitVector128 vector, int sectionIndex, BitVector128.Section[] sections)
        {
            int index = GetHardIndexOfSection(seedPosition, sectionIndex);

            return vector[sections[index]];
        }

        private static int GetHardIndexOfSection(int seedPosition, int sectionIndex)
        {
            // Because 3 and 23 share no factor, data indexes 0 to 22 map to distinct section
            // indexes; with seed 18, data index 2 reads section (18+6)%23 = 1.
            return (seedPosition + (sectionIndex * 3)) % SHT_AvailableSectionCount;
        }

        private static void GetExpirationDataPoints(out DateTime expiredDate, out int expiredDays, out int expiredUses, out ExpirationType expirationType, short[] dataPoints)
        {
            // Any value outside 1 to 3 leaves every expiration output at its default.
            expirationType = ((ExpirationType)dataPoints[INT_DataPositionExpireType]);
            expiredUses = 0;
            expiredDays = 0;
            expiredDate = DateTime.MinValue;
            switch (expirationType)
            {
                case ExpirationType.Uses:
                    // Uses and Days reuse the two day positions as one 10-bit number.
                    expiredUses = GetTwoDataPoints(dataPoints, INT_DataPositionExpireDay1, INT_DataPositionExpireDay2);
                    break;

                case ExpirationType.Days:
                    expiredDays = GetTwoDataPoints(dataPoints, INT_DataPositionExpireDay1, INT_DataPositionExpireDay2);
                    break;

                case ExpirationType.Date:
                    expiredDate = GetDateInDataPointsArray(dataPoints, INT_DataPositionExpireYear, INT_DataPositionExpireMonth,
                        INT_DataPositionExpireDay1, INT_DataPositionExpireDay2);
                    break;
            }
        }

        private static int GetTwoDataPoints(short[] dataPoints, int position1, int position2)
        {
            BitVector32 fullNum = new BitVector32();
            BitVector32.Section sectFirst = BitVector32.CreateSection(SHRT_FiveBits);
            // The first point fills bits 0 to 4 and the second fills bits 5 to 9, so the result is
            // p1 + 32*p2; for example, 3 and 1 give 35.
            fullNum[sectFirst] = dataPoints[position1];
            BitVector32.Section sectSecond = BitVector32.CreateSection(SHRT_FiveBits, sectFirst);
            fullNum[sectSecond] = dataPoints[position2];

            return fullNum.Data;
        }

        private static DateTime GetDateInDataPointsArray(short[] dataPoints, int yearPosition, int monthPosition, int dayPosition1, int dayPosition2)
        {
            // The year is stored as an offset from INT_BaseYear; a month of 0 or a day over the
            // month's length makes the DateTime constructor throw.
            int year = dataPoints[yearPosition] + INT_BaseYear;
            int month = dataPoints[monthPosition];
            int day = GetTwoDataPoints(dataPoints, dayPosition1, dayPosition2);
            return new DateTime(year, month, day);
        }

        private static void GetUserNameDataPoints(short[] dataPoints, out char firstChar, out char secondChar, out char thirdChar, out int nameHashMod, out int nameSumMod)
        {
            // 65 is 'A', so a data point of 0 decodes to 'A', 1 to 'B', and so on.
            const int BASE = 65;
            firstChar = (char)(BASE + dataPoints[INT_DataPositionFirstChar]);
            secondChar = (char)(BASE + dataPoints[INT_DataPositionUserNameSecondChar]);
            thirdChar = (char)(BASE + dataPoints[INT_DataPositionUserNameThirdChar]);
            nameHashMod = dataPoints[INT_DataPositionUserNameHashMod];
            nameSumMod = dataPoints[INT_DataPositionUserNameSumMod];
        }




        private static BitVector128.Section FillFiveSectionsArray(BitVector128.Section[] fiveSections)
        {
            fiveSections[0] = BitVector128.CreateSection(SHRT_FiveBits);
            for (int x = 1; x < fiveSections.Length; x++)
                fiveSections[x] = BitVector128.CreateSection(SHRT_FiveBits, fiveSections[x - 1]);

            // The 3-bit section would start at offset 125, just after the 25 five-bit sections.
            return BitVector128.CreateSection(SHRT_ThreeBits, fiveSections[SHT_FiveSectionCount - 1]);
        }

        

        private static bool VerifyProductCodes(short productCode, short subProductCode, short[] dataPoints)
        {

            if (productCode != dataPoints[INT_DataPositionProductCode])
                return false;

            // A negative subProductCode skips the sub-product comparison.
            if (subProductCode >= 0)
            {
                if (subProductCode != dataPoints[INT_DataPositionSubProductCode])
                    return false;
            }
            return true;
        }

        private static bool VerifyUserName(string userName, short[] dataPoints)
        {
            char firstNameChar, secondNameChar, thirdNameChar;
            int nameHashMod, nameSumMod;

            GetUserNameDataPoints(dataPoints, out firstNameChar, out secondNameChar, out thirdNameChar, out nameHashMod, out nameSumMod);

            // Indexing the first three characters throws for names shorter than three characters;
            // VerifyKey's catch turns that into a failed check.
            if (firstNameChar != userName[0] || secondNameChar != userName[1] || thirdNameChar != userName[2]
                || nameHashMod != GetStringHashCode(userName) % SHRT_FiveBits || nameSumMod != GetStringSum(userName) % SHRT_FiveBits)
                return false;
            return true;
        }

        #endregion

        private static bool CheckKeyVersion(BitVector128 vector, BitVector128.Section[] fiveSections)
        {
            // Section 23 holds the version; only values not above SHRT_KeyVersion, here 0, pass.
            short keyVersion = (short) vector[fiveSections[fiveSections.Length - 2]];
            if (keyVersion > SHRT_KeyVersion)
                return false;
            return true;
        }

        private static void SetupVectorSectionAndDataPointVariables(string keyString, out BitVector128 vector, out BitVector128.Section[] fiveSections, out short[] dataPoints, out Guid key)
        {
            key = GetGuidFromKeyString(keyString);
            vector = new BitVector128(key);
            fiveSections = new BitVector128.Section[SHT_FiveSectionCount];
            // Only the array is used; the returned 3-bit section is discarded.
            FillFiveSectionsArray(fiveSections);
            dataPoints = new short[SHT_AvailableSectionCount];
        }

        public static bool VerifyKey(string keyString, string userName, out DateTime expiredDate, out int expiredDays, out int expiredUses, out ExpirationType expirationType, short productCode, short subProductCode, out Guid keyUid)
        {
            expiredDate = DateTime.MinValue;
            expiredDays = 0;
            expiredUses = 0;
            expirationType = ExpirationType.None;
            keyUid = Guid.Empty;
            // Cleaning happens before the length check, so the name length stored in the key
            // counts only letters and underscores.
            userName = CleanUserName(userName);

            try
            {
                BitVector128 vector;
                BitVector128.Section[] fiveSections;
                short[] dataPoints;
                // keyUid receives the decoded Guid here and keeps it even if a later check fails.
                SetupVectorSectionAndDataPointVariables(keyString, out vector, out fiveSections, out dataPoints, out keyUid);

                if (!CheckKeyVersion(vector, fiveSections))
                    return(false);

                // The seed comes from the length stored in the key, not from the supplied name, so
                // a wrong key produces a different permutation.
                Int16 nameLength = (short)vector[fiveSections[fiveSections.Length - 1]];
                int seedPosition = GenerateSeed(nameLength);
                if (userName.Length != nameLength)
                    return false;

                // Fills data point x from section (seed + 3x) % 23.
                for (int x = 0; x < SHT_AvailableSectionCount; x++)
                    dataPoints[x] = (short)GetSectionValue(seedPosition, vector, x, fiveSections);

                // Runs before the name and product checks, so the expiration outputs can be filled
                // even when the method then returns false.
                GetExpirationDataPoints(out expiredDate, out expiredDays, out expiredUses, out expirationType, dataPoints);

                if (!VerifyUserName(userName, dataPoints))
                    return false;

                if (!VerifyProductCodes(productCode, subProductCode, dataPoints))
                    return false;

                return true;
            }
            catch (Exception)
            {
            }
            // Reached when any step throws, for example on malformed key text, an invalid date or
            // a name that is too short.
            return false;
        }

        private static int GenerateSeed(int userNameLength)
        {
            // For example, a name length of 7 gives 294 % 23 = 18.
            return (((userNameLength) * INT_MagicNumber) % SHT_AvailableSectionCount);
        }
    }
}
