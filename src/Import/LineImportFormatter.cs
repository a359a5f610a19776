/*
 * Builds an entity from one record at a time. GetNextRecord wraps the single next record in a
 * list, and SetEntity writes each mapped column of the first record into the entity through
 * SetProperty.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;

namespace Huxley.Services.ImportExport.Import
{
    internal class LineImportFormatter<T> : EntityFormatterBase<T> where T : class, IAggregateRoot
    {
        public override IEnumerable<IRecord> GetNextRecord(IImportData data)
        {
            return new List<IRecord> { data.GetNextRecord()};
        }

        public override T SetEntity(T entity, IEnumerable<IRecord> data, IEnumerable<PropertyMapping> mappings)
        {
            // An empty record list makes record null, and the first mapping then throws.
            IRecord record = data.FirstOrDefault();
            foreach (var mapping in mappings)
            {
                SetProperty(entity, mapping.Property, record.Fields[mapping.ColumnNumber]);
            }

            return entity;
        }
    }
}
