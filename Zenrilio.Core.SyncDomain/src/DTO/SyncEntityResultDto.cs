/*
 * Reports the outcome of syncing one entity through its SubiektId, nullable ZenrilioId and Success
 * flag. Base constructors always set Success to true. Every constructor of the failed subclass
 * runs a base constructor first, then sets Success to false and assigns a LogId, so the flag
 * depends on which class is built.
 */
using System;

namespace Zenrilio.Core.SyncDomain.DTO
{
    public class SyncEntityResultDto
    {
        public SyncEntityResultDto()
        {
            Success = true;
        }

        /// <summary>
        /// SubiektId is set to 0 when only the Zenrilio id is known.
        /// </summary>
        public SyncEntityResultDto(int zenrilioId)
        {
            Success = true;
            SubiektId = 0;
            ZenrilioId = zenrilioId;
        }

        /// <summary>
        /// ZenrilioId may be null when the entity has no Zenrilio record.
        /// </summary>
        public SyncEntityResultDto(int? zenrilioId, int subiektId)
        {
            Success = true;
            SubiektId = subiektId;
            ZenrilioId = zenrilioId;
        }

        public int SubiektId { get; set; }
        public int? ZenrilioId { get; set; }
        public bool Success { get; set; }
    }

    public class SyncEntityResultFailedDto : SyncEntityResultDto
    {
        /// <summary>
        /// Calls the parameterless base first, then overrides Success and assigns a fresh GUID
        /// string as LogId.
        /// </summary>
        public SyncEntityResultFailedDto()
        {
            Success = false;
            LogId = Guid.NewGuid().ToString();
        }

        public SyncEntityResultFailedDto(string logId)
        {
            Success = false;
            LogId = logId;
        }

        /// <summary>
        /// Example: (7, "x") yields ZenrilioId 7, SubiektId 0, Success false and LogId "x".
        /// </summary>
        public SyncEntityResultFailedDto(int zenrilioId, string logId) : base(zenrilioId)
        {
            Success = false;
            LogId = logId;
        }

        public SyncEntityResultFailedDto(int? zenrilioId, int subiektId, string logId) : base(zenrilioId, subiektId)
        {
            Success = false;
            LogId = logId;
        }

        public string LogId { get; set; }
    }
}
