/*
 * Declares a formatter contract for aggregate roots: one member pulls groups of records from
 * import data, the other writes records onto an entity through property mappings.
 */
using System.Collections;
using System.Collections.Generic;
using Huxley.Services.ImportExport.Import;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;

namespace Huxley.Services.ImportExport
{
    internal interface IEntityFormatter<T> where T : class, IAggregateRoot
    {
        IEnumerable<IRecord> GetNextRecord(IImportData data);
        T SetEntity(T entity, IEnumerable<IRecord> data, IEnumerable<PropertyMapping> mappings);
    }
}
