/*
 * Declares three plain value-type records with only public fields and no methods or validation, so
 * every field keeps its default (null strings, zeros, false) until assigned, and assignment copies
 * the whole record.
 */
using System;
using System.Windows.Forms;


namespace ADNCutter
{
    public struct Enzyme
    {
        public uint fivePrimerLength;

        public string beforeTheCut;

        public string afterTheCut;

        public string startCut;

        public string endCut;

        public uint threePrimerLength;

        public bool toVisualize;
    }

    public struct Token
    {
        public string Item;

        public int sIndex;

        public int sIndexSeparator;

        public int eIndex;

        public int eIndexSeparator;
    }

    /// <summary>
    /// Same item and index fields as Token, plus two match strings for each end.
    /// </summary>
    public struct TokenRE
    {
        public string Item;

        public int sIndex;

        public int sIndexSeparator;

        public string s1Match;

        public string s2Match;

        public int eIndex;

        public int eIndexSeparator;

        public string e1Match;

        public string e2Match;
    }
}
