// Stand-in for the host platform's store of metadata DTOs (Sage.PL.Common.Metadata.API.Services):
// it keeps the DTOs it is given by type and key and reads them back.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Sage.PL.Common.Metadata.API.Services
{
    /// <summary>
    /// Reads and writes the DTOs of the host's settings.
    /// </summary>
    public interface IMetadataDTOGenericService
    {
        /// <summary>
        /// The DTO of the type stored under the key; an error result when there is none.
        /// </summary>
        MetadataDTOResult Read<T>(out T dto, object key, Dictionary<string, object> parameters) where T : class;
    }

    /// <summary>
    /// The result of a read or write of a DTO.
    /// </summary>
    public class MetadataDTOResult
    {
        public bool IsError { get; set; }

        public string Message { get; set; }
    }

    public class MetadataDTOGenericService : IMetadataDTOGenericService
    {
        private readonly ConcurrentDictionary<(Type, string), object> dtos = new ConcurrentDictionary<(Type, string), object>();

        public MetadataDTOResult Read<T>(out T dto, object key, Dictionary<string, object> parameters) where T : class
        {
            dto = this.dtos.TryGetValue((typeof(T), Convert.ToString(key)), out object found) ? (T)found : null;
            return dto == null ? new MetadataDTOResult { IsError = true, Message = "Brak danych " + typeof(T).Name } : new MetadataDTOResult();
        }

        /// <summary>
        /// Stores the DTO under the key, as the host's settings forms do.
        /// </summary>
        public MetadataDTOResult Write<T>(T dto, object key) where T : class
        {
            this.dtos[(typeof(T), Convert.ToString(key))] = dto;
            return new MetadataDTOResult();
        }
    }
}
