/*
 * Measures how alike two strings are by edit distance and turns that distance into a score between
 * 0 and 1 for filtering and ranking. LevenshteinDistance computes the distance, and the other
 * three methods each divide it by the longer string's length.
 */
using System;
using System.Collections.Generic;

namespace Models
{
    public class FuzzySearch
    {
        /// <summary>
        /// Fills a (src.Length+1) by (dest.Length+1) table where cell [i,j] is the cost of turning
        /// the first i chars of src into the first j of dest; a null string throws at .Length.
        /// </summary>
        public static int LevenshteinDistance(string src, string dest)
        {
            int[,] d = new int[src.Length + 1, dest.Length + 1];
            int i, j, cost;
            char[] str1 = src.ToCharArray();
            char[] str2 = dest.ToCharArray();

            // The first column and row hold the cost of deleting or inserting every char, so an
            // empty string's distance is the other string's length.
            for (i = 0; i <= str1.Length; i++)
            {
                d[i, 0] = i;
            }
            for (j = 0; j <= str2.Length; j++)
            {
                d[0, j] = j;
            }
            for (i = 1; i <= str1.Length; i++)
            {

                for (j = 1; j <= str2.Length; j++)
                {

                    if (str1[i - 1] == str2[j - 1])
                        cost = 0;
                    else
                        cost = 1;

                    d[i, j] =
                        Math.Min(
                            d[i - 1, j] + 1,              // Deletion
                            Math.Min(
                                d[i, j - 1] + 1,          // Insertion
                                d[i - 1, j - 1] + cost)); // Substitution

                    // Swapping two adjacent chars counts as one edit: "ab" to "ba" gives 2 from
                    // the three-way minimum, then d[0,0]+1 = 1 here.
                    if ((i > 1) && (j > 1) && (str1[i - 1] ==
                        str2[j - 2]) && (str1[i - 2] == str2[j - 1]))
                        d[i, j] = Math.Min(d[i, j], d[i - 2, j - 2] + cost); // Transposition
                }
            }

            return d[str1.Length, str2.Length];
        }

        /// <summary>
        /// Returns the words whose score is strictly above fuzzyness, in list order. For example,
        /// "kitten" and "sitting" have distance 3 and length 7, so the score is 1-3/7 ≈ 0.571.
        /// </summary>
        public static List<string> Search(string word, List<string> wordList, double fuzzyness)
        {
            List<string> contents = new List<string>();

            foreach (String s in wordList)
            {
                int levDistance = LevenshteinDistance(word, s);

                //Length of longest string
                int longestStringLength = Math.Max(word.Length, s.Length);

                // When both strings are empty the ratio is 0/0, which is NaN, so the test is false
                // and the word is skipped.
                if (1 - (double)levDistance / (double)longestStringLength > fuzzyness)
                {
                    contents.Add(s);
                }
            }

            return contents;
        }

        /// <summary>
        /// Returns 1 minus distance over the longer length: 1 for identical strings and 0 when
        /// every position differs; two empty strings give NaN.
        /// </summary>
        public static double CaculatorScore(string word, string otherWord)
        {
            int levDistance = LevenshteinDistance(word, otherWord);

            int longestStringLength = Math.Max(word.Length, otherWord.Length);

            return 1 - (double)levDistance / (double)longestStringLength;
        }

        /// <summary>
        /// Same threshold test as Search, applied to a single pair.
        /// </summary>
        public static bool SearchApproximateString(string source, string destination, double fuzzyness)
        {
            var levDistance = LevenshteinDistance(source, destination);
            var longestStringLength = Math.Max(source.Length, destination.Length);

            if (1 - (double)levDistance / (double)longestStringLength > fuzzyness)
            {
                return true;
            }

            return false;
        }
    }
}
