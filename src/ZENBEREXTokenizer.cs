/*
 * Splits the text of a StreamReader into consecutive pieces between separators. It reads one line
 * at a time and appends it to a buffer, so line breaks are dropped and positions count only the
 * characters kept. ZENBEREXTokenizer matches literal separator strings, while ZENBEREXTokenizerRE
 * matches regular expressions and also carries captured groups. Each NextToken call finds the
 * earliest separator, reading more lines until one appears or input ends, returns the text before
 * it with its positions, and cuts the buffer past that separator. Callers construct the tokenizer,
 * then alternate HasToken and NextToken, and progress is reported through the BackgroundWorker for
 * each line read.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace ADNCutter
{
    class ZENBEREXTokenizer
    {
        StreamReader streamReader;
        /// <summary>
        /// Unconsumed text, holding everything read so far after the last separator that was
        /// removed.
        /// </summary>
        string currentWork;
        string[] separators;
        /// <summary>
        /// Count of characters cut from the buffer so far, tokens and separators together, so
        /// buffer offset p is zero-based input position curIndex + p.
        /// </summary>
        int curIndex;
        BackgroundWorker bgwCode;
        progressUpdate update;

        /// <summary>
        /// Last token returned; its closing separator becomes the next token's opening separator.
        /// </summary>
        private Token previousToken;

        public int Index
        {
            get
            {
                return curIndex;
            }
        }

        /// <summary>
        /// True while unconsumed text remains, the reader can still supply lines, or the last token
        /// was closed by a separator, so that a site at the very end is followed by an empty token.
        /// </summary>
        public bool HasToken()
        {
            return currentWork.Length != 0 || !streamReader.EndOfStream || previousToken.eIndexSeparator != -1;
        }

        public Token NextToken()
        {
            Token newToken = new Token();

            //Read until separator is found
            int minIndex = -1;
            int whichIndex = 0;
            do
            {
                for (int i = 0; i < separators.Length; i++)
                {
                    int index = currentWork.IndexOf(separators[i]);
                    if (index != -1)
                    {
                        // Strict less-than keeps the earliest position, so on a tie the separator
                        // listed first wins.
                        if (minIndex == -1 || index < minIndex)
                        {
                            minIndex = index;
                            whichIndex = i;
                        }
                    }
                }

                if (minIndex == -1)
                {
                    // Stops only after the last line read has been scanned too.
                    if (streamReader.EndOfStream)
                    {
                        break;
                    }

                    currentWork += streamReader.ReadLine();

                    // Percentage of the underlying stream consumed, computed as a long before
                    // narrowing to int.
                    long progress = (streamReader.BaseStream.Position * 100);
                    progress /= streamReader.BaseStream.Length;
                    bgwCode.ReportProgress((int)progress, update);
                }
            }
            while (minIndex == -1);
            
            
            // Positions are 1-based and inclusive: with separator AB, buffer "xxABy" and curIndex
            // 0, the token "xx" gets sIndex 1 and eIndex 2, the buffer becomes "y" and curIndex
            // becomes 4.
            newToken.sIndex = curIndex + 1;
            newToken.sIndexSeparator = previousToken.eIndexSeparator;

            newToken.eIndexSeparator = whichIndex;

            // No separator remains and input is exhausted, so the rest of the buffer is the final
            // token; eIndexSeparator -1 makes HasToken false once the buffer is empty. Continuing
            // the example, "y" gets sIndex 5 and eIndex 5.
            if (minIndex == -1 && streamReader.EndOfStream)
            {
                newToken.Item = currentWork;
                newToken.eIndex = curIndex + currentWork.Length;
                newToken.eIndexSeparator = -1;
                currentWork = "";
            }

            // If the separator ends the input, the next call returns an empty Item whose eIndex is
            // one less than its sIndex.
            if (minIndex != -1)
            {
                newToken.Item = currentWork.Substring(0, minIndex);
                newToken.eIndex = curIndex + minIndex;
                currentWork = currentWork.Substring(minIndex + separators[whichIndex].Length);
                curIndex += minIndex + separators[whichIndex].Length;
            }

            previousToken = newToken;

            return newToken;
        }

        public ZENBEREXTokenizer(StreamReader streamReader, string[] separators, BackgroundWorker bgwCode, progressUpdate update)
        {
            curIndex = 0;
            this.streamReader = streamReader;
            this.separators = separators;
            // A placeholder previous token with eIndexSeparator -1 gives the first token
            // sIndexSeparator -1, meaning it has no opening separator.
            previousToken = new Token();
            previousToken.eIndex = 0;
            previousToken.eIndexSeparator = -1;
            this.bgwCode = bgwCode;
            this.update = update;

            // The first line is read eagerly, so NextToken starts with a non-empty buffer unless
            // the file is empty, where ReadLine gives null and the buffer stays empty.
            currentWork = streamReader.ReadLine() ?? "";
        }
    }

    class ZENBEREXTokenizerRE
    {
        StreamReader streamReader;
        string currentWork;
        string[] separators;
        /// <summary>
        /// For each separator, the group number whose text is stored as e2Match, so it needs an
        /// entry for every separator.
        /// </summary>
        int[] groupIndex;
        
        int curIndex;
        BackgroundWorker bgwCode;
        progressUpdate update;

        private TokenRE previousToken;

        public int Index
        {
            get
            {
                return curIndex;
            }
        }

        public bool HasToken()
        {
            return currentWork.Length != 0 || !streamReader.EndOfStream || previousToken.eIndexSeparator != -1;
        }

        public TokenRE NextToken()
        {
            TokenRE newToken = new TokenRE();

            //Read until separator is found
            int minIndex = -1;
            int whichIndex = 0;
            Match minIndexMatch = null;
            do
            {
                for (int i = 0; i < separators.Length; i++)
                {
                    // Each separator is a regular expression pattern, compiled anew on every scan
                    // of the buffer.
                    Regex r = new Regex(separators[i]);
                    Match result = r.Match(currentWork);
                    // Index is only used after Success is checked.
                    int index = result.Index;
                    if (result.Success)
                    {
                        if (minIndex == -1 || index < minIndex)
                        {
                            minIndex = index;
                            whichIndex = i;
                            minIndexMatch = result;
                        }
                    }
                }

                if (minIndex == -1)
                {
                    if (streamReader.EndOfStream)
                    {
                        break;
                    }

                    currentWork += streamReader.ReadLine();

                    long progress = (streamReader.BaseStream.Position * 100);
                    progress /= streamReader.BaseStream.Length;
                    bgwCode.ReportProgress((int)progress, update);
                }
            }
            while (minIndex == -1);


            newToken.sIndex = curIndex + 1;
            newToken.sIndexSeparator = previousToken.eIndexSeparator;

            // Carries the previous separator's captures forward, so each token holds both the
            // match before it and the match after it.
            newToken.s1Match = previousToken.e1Match;
            newToken.s2Match = previousToken.e2Match;

            newToken.eIndexSeparator = whichIndex;

            if (minIndex == -1 && streamReader.EndOfStream)
            {
                newToken.Item = currentWork;
                newToken.eIndex = curIndex + currentWork.Length;
                newToken.eIndexSeparator = -1;
                currentWork = "";
            }

            if (minIndex != -1)
            {
                newToken.Item = currentWork.Substring(0, minIndex);
                newToken.eIndex = curIndex + minIndex;

                // Group 1 of whichever pattern matched, and the group that groupIndex chooses for
                // that pattern.
                newToken.e1Match = minIndexMatch.Groups[1].Value;
                newToken.e2Match = minIndexMatch.Groups[groupIndex[whichIndex]].Value;

                // The length of the actual match, not of the pattern, decides how much is cut,
                // since a pattern can match text of varying length.
                currentWork = currentWork.Substring(minIndex + minIndexMatch.Value.Length);
                curIndex += minIndex + minIndexMatch.Value.Length;
            }

            previousToken = newToken;

            return newToken;
        }

        public ZENBEREXTokenizerRE(StreamReader streamReader, string[] separators, int[] groupIndex, BackgroundWorker bgwCode, progressUpdate update)
        {
            curIndex = 0;
            this.streamReader = streamReader;
            this.separators = separators;
            this.groupIndex = groupIndex;
            previousToken = new TokenRE();
            previousToken.eIndex = 0;
            previousToken.eIndexSeparator = -1;
            this.bgwCode = bgwCode;
            this.update = update;

            currentWork = streamReader.ReadLine() ?? "";
        }
    }
}
