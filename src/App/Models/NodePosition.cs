/*
 * Stores where a node sits on the map grid: its line, its offset within that line, how many nodes
 * share the line, how many non-empty lines exist, and an effective line index. All five are public
 * fields that only the constructor sets.
 */
using System;

namespace App.Models
{
    /// <summary>
    /// Describes node position on map
    /// </summary>
    public class NodePosition
    {
        #region properties

        /// <summary>
        /// Index of node line from top
        /// </summary>
        public int LineIndex;

        /// <summary>
        /// Index of node line from top
        /// </summary>
        public int EffectiveLineIndex;

        /// <summary>
        /// Count of node on line
        /// </summary>
        public int LineSize;

        /// <summary>
        /// Count of non-empty map lines
        /// </summary>
        public int LinesCount;

        /// <summary>
        /// Offset in node line from left
        /// </summary>
        public int ObjectIndex;

        #endregion

        #region constructor

        /// <summary>
        /// Creates node position
        /// </summary>
        /// <param name="lineIndex"> Index of node line from top </param>
        /// <param name="objectIndex"> Offset in node line from left </param>
        /// <param name="lineSize"> Count of node on line </param>
        /// <param name="linesCount"> Count of non-empty map lines </param>
        public NodePosition(
            int lineIndex,
            int objectIndex,
            int lineSize,
            int linesCount,
            int effectiveLineIndex)
        {
            // The constructor's argument order is not the field order: line index, object offset,
            // line size, line count, and effective line index last. Callers that pass arguments by
            // position must follow that order.
            EffectiveLineIndex = effectiveLineIndex;
            LineIndex = lineIndex;
            ObjectIndex = objectIndex;
            LineSize = lineSize;
            LinesCount = linesCount;
        }
        #endregion
    }
}
