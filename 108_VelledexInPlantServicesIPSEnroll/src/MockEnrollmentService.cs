/*
 * Answers the same three enrollment queries as the file-backed service with fixed platform names,
 * reading no files or settings and logging nothing. Each call builds a new list, so a caller that
 * changes one does not affect later calls.
 */
using System;
using System.Collections.Generic;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Services.IPS.EnrollmentService.Interface;

namespace Velledex.InPlant.Services.IPS.EnrollmentService.Mock
{
    public class MockEnrollmentService : IEnrollmentService, IEnrollmentResolver, IEnrolledPlatforms
    {
        private readonly ILogger _logger;

        public MockEnrollmentService(ILogger logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            _logger = logger;
        }

        /// <summary>
        /// Returns two names, always in this order.
        /// </summary>
        public List<string> GetEnrolledPlatforms()
        {
            var list = new List<string>();
            list.Add("DRAGON0");
            list.Add("DRAGON1");
            return list;
        }

        /// <summary>
        /// Ignores all three arguments, so any query resolves to the single name "DRAGON0".
        /// </summary>
        public List<string> Resolve(string keyFrom, string valueFrom, string keyTo)
        {
            var list = new List<string>();
            list.Add("DRAGON0");
            return list;
        }

        /// <summary>
        /// Gives the same fixed answer as Resolve, whatever the substring.
        /// </summary>
        public List<string> ResolveBySubstring(string keyFrom, string valueFromSubstring, string keyTo)
        {
            var list = new List<string>();
            list.Add("DRAGON0");
            return list;
        }
    }
}
