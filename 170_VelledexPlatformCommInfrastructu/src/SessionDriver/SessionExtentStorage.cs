/*
 * Tracks in memory, per session ID, which byte ranges of a reservation have been handed out for
 * requesting, which have been written, and how many requests are running. Each session keeps two
 * sorted linked lists of extents. Both start as zero-length sentinels at offset 0 and at the
 * session's BytesReserved, so any gap between adjacent nodes is a range still to cover.
 * EnsureMapsInitialized must run before the other methods for a session, and RemoveMaps discards
 * that session's state. One lock guards all three dictionaries.
 */
using System;
using System.Collections.Generic;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Session;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDriver
{
    /// <summary>
    /// An extent covers the bytes from Offset up to, but not including, Offset + Length. The
    /// sentinels in the lists have a length of 0.
    /// </summary>
    public struct SessionExtent
    {
        public long Offset;
        public long Length;

        public override string ToString()
        {
            return string.Format("EXTENT: [{0};{1}]", Offset, Length);
        }
    }
    
    public class SessionExtentStorage
    {
        private readonly object _syncRoot = new object();
        private readonly ILog _log = LogManager.Logger;
        /// <summary>
        /// Requested extents per session, sorted by offset. Nodes are only ever added, so a range
        /// that was handed out once is never offered again.
        /// </summary>
        private readonly Dictionary<string, LinkedList<SessionExtent>> _requestedBytesMaps = new Dictionary<string, LinkedList<SessionExtent>>();
        private readonly Dictionary<string, LinkedList<SessionExtent>> _writtenBytesMaps = new Dictionary<string, LinkedList<SessionExtent>>();
        /// <summary>
        /// The number of requests currently counted as running, per session.
        /// </summary>
        private readonly Dictionary<string, int> _parallelRequestsCounterMaps = new Dictionary<string, int>();

        /// <summary>
        /// Hands out the first gap between adjacent requested extents, cut to desiredLength, and
        /// records it. Example with BytesReserved 1000: the list [0;0],[0;100],[1000;0] and
        /// desiredLength 300 give the gap from 100 to 1000, so [100;300] is returned and inserted.
        /// The next call then starts at 400 and returns [400;300]. The method returns false when no
        /// gap is left, and an uninitialised session throws KeyNotFoundException.
        /// </summary>
        public bool AllocateExtentForRequest(IDataTransferSession session, long desiredLength, out SessionExtent extentForRequest)
        {
            var extentFound = false;
            extentForRequest = new SessionExtent();

            lock (_syncRoot)
            {
                for (var nodeToProcess = _requestedBytesMaps[session.SessionId].First; nodeToProcess != null; nodeToProcess = nodeToProcess.Next)
                {
                    var followingNode = nodeToProcess.Next;
                    if (followingNode == null)
                        break;
                    // These are the edges of the interval where we can continue requesting:
                    // begin: right after the ending byte of the current node
                    // end: right before the first byte of the next node
                    var beginning = nodeToProcess.Value.Offset + nodeToProcess.Value.Length;
                    var lengthToRequest = followingNode.Value.Offset - beginning;
                    // Only the size of the gap is tested, not desiredLength, so a desiredLength of
                    // 0 still produces a zero-length extent and a true result.
                    if (lengthToRequest > 0)
                    {
                        extentForRequest = new SessionExtent
                        {
                            Offset = beginning,
                            Length = lengthToRequest > desiredLength ? desiredLength : lengthToRequest
                        };

                        // Add this extent to the requested list so that next requests cannot request the same data again
                        _requestedBytesMaps[session.SessionId].AddAfter(nodeToProcess, extentForRequest);
                        extentFound = true;
                        break;
                    }
                }
            }

            return extentFound;
        }

        /// <summary>
        /// A session is complete when there is no gap between adjacent written extents from 0 up to
        /// BytesReserved. With only the sentinels and BytesReserved 1000, 0 + 0 &lt; 1000, so the
        /// result is false; with BytesReserved 0 the result is true at once. Overlaps are not
        /// checked here because AppendExtentForWriting refuses them.
        /// </summary>
        public bool IsSessionComplete(IDataTransferSession session)
        {
            var result = true;
            lock (_syncRoot)
            {
                // Go through the written map and check whether there is the missing data
                for (var nodeToProcess = _writtenBytesMaps[session.SessionId].First; nodeToProcess != null; nodeToProcess = nodeToProcess.Next)
                {
                    var followingNode = nodeToProcess.Next;
                    if (followingNode == null)
                        break;

                    if (nodeToProcess.Value.Offset + nodeToProcess.Value.Length < followingNode.Value.Offset)
                    {
                        // Hole detected
                        result = false;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Inserts a written extent at its sorted place, which is the first adjacent pair whose
        /// offsets bracket the new offset, inclusive on both sides. The extent must not reach back
        /// into the previous extent or past the start of the next one. Example with [0;100]
        /// followed by [1000;0]: [100;50] fits. [950;100] ends at 1050 and throws for overlapping
        /// the next extent. [1200;10] fits no pair and throws for having no place.
        /// </summary>
        public void AppendExtentForWriting(IDataTransferSession session, SessionExtent extentForWriting)
        {
            var appended = false;

            lock (_syncRoot)
            {
                for (var nodeToProcess = _writtenBytesMaps[session.SessionId].First; nodeToProcess != null; nodeToProcess = nodeToProcess.Next)
                {
                    var followingNode = nodeToProcess.Next;
                    if (followingNode == null)
                        break;

                    // Find the perfect spot for the new node and add it there
                    if (nodeToProcess.Value.Offset <= extentForWriting.Offset && extentForWriting.Offset <= followingNode.Value.Offset)
                    {
                        // Throwing inside the lock leaves the list unchanged, and the lock
                        // statement releases the lock.
                        if (nodeToProcess.Value.Offset + nodeToProcess.Value.Length > extentForWriting.Offset)
                        {
                            var errorDescriptionBackwards = string.Format("Failed to append an extent for writing ({0}): it overlaps with the previous extent ({1}). Session: {2}",
                                extentForWriting, nodeToProcess, session);
                            _log.Error(errorDescriptionBackwards);
                            throw new ArgumentException(errorDescriptionBackwards, "extentForWriting");
                        }

                        if (extentForWriting.Offset + extentForWriting.Length > followingNode.Value.Offset)
                        {
                            var errorDescriptionForwards = string.Format("Failed to append an extent for writing ({0}): it overlaps with the next extent ({1}). Session: {2}",
                                extentForWriting, followingNode, session);
                            _log.Error(errorDescriptionForwards);
                            throw new ArgumentException(errorDescriptionForwards, "extentForWriting");
                        }
                        
                        _writtenBytesMaps[session.SessionId].AddAfter(nodeToProcess, extentForWriting);
                        appended = true;
                        break;
                    }
                }
            }

            // Reached when no pair matched, which covers offsets below 0 or beyond the end
            // sentinel.
            if (!appended)
            {
                var errorDescription = string.Format("Failed to append an extent for writing ({0}): no suitable place is found for it within the session. Session: {1}",
                    extentForWriting, session);
                _log.Error(errorDescription);
                throw new ArgumentException(errorDescription, "extentForWriting");
            }
        }

        /// <summary>
        /// Counts a new request only while fewer than maxRequestsCount are running, and reports
        /// whether it did. Each true result must be matched by exactly one
        /// DecrementParallelRequests.
        /// </summary>
        public bool TryIncrementParallelRequests(IDataTransferSession session, int maxRequestsCount)
        {
            var result = false;
            lock (_syncRoot)
            {
                if (_parallelRequestsCounterMaps[session.SessionId] < maxRequestsCount)
                {
                    _parallelRequestsCounterMaps[session.SessionId]++;
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Undoes one successful TryIncrementParallelRequests. Calling it when the count is zero
        /// throws InvalidOperationException instead of letting the count go negative.
        /// </summary>
        public void DecrementParallelRequests(IDataTransferSession session)
        {
            lock (_syncRoot)
            {
                if (_parallelRequestsCounterMaps[session.SessionId] > 0)
                    _parallelRequestsCounterMaps[session.SessionId]--;
                else
                {
                    var errorDescription = string.Format("Failed to decrement the number of parallel requests: there are no requests at the moment. Session: {0}", session);
                    _log.Error(errorDescription);
                    throw new InvalidOperationException(errorDescription);
                }
            }
        }

        /// <summary>
        /// Repeat calls for a session ID leave the existing maps alone, so the end sentinel keeps
        /// the BytesReserved seen on the first call. Checking only the requested map is enough
        /// because all three entries are added together. Keys are the session ID alone, without the
        /// source server.
        /// </summary>
        public void EnsureMapsInitialized(IDataTransferSession session)
        {
            var beginning = new SessionExtent { Offset = 0, Length = 0 };
            var ending = new SessionExtent { Offset = session.BytesReserved, Length = 0 };

            lock (_syncRoot)
            {
                if (!_requestedBytesMaps.ContainsKey(session.SessionId))
                {
                    _requestedBytesMaps.Add(session.SessionId, new LinkedList<SessionExtent>(new[] { beginning, ending }));
                    _writtenBytesMaps.Add(session.SessionId, new LinkedList<SessionExtent>(new[] { beginning, ending }));
                    _parallelRequestsCounterMaps.Add(session.SessionId, 0);
                }
            }
        }

        /// <summary>
        /// Drops all three entries. A session with no maps is simply ignored, because
        /// Dictionary.Remove returns false for a missing key.
        /// </summary>
        public void RemoveMaps(IDataTransferSession session)
        {
            lock (_syncRoot)
            {
                _requestedBytesMaps.Remove(session.SessionId);
                _writtenBytesMaps.Remove(session.SessionId);
                _parallelRequestsCounterMaps.Remove(session.SessionId);
            }
        }
    }
}
