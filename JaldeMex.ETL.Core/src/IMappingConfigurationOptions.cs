using System.Collections.Generic;
using JaldeMex.ETL.Core.Data;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// Choose which mapping fields are shown.
    /// </summary>
    /// <summary>
    /// All the mapping configuration options an extract task offers the mapping editors.
    /// </summary>
    public interface IMappingConfigurationOptions : IMappingConfigurationCoreOptions, IMappingConfigurationFieldNameOptions, IMappingConfigurationVisibleFieldOptions
    {
    }

    public interface IMappingConfigurationVisibleFieldOptions
    {
        bool IsSourceTagFieldEnabled { get; set; }
        bool IsMeasurementSelectionAndCreationFieldEnabled { get; set; }
    }

    public interface IMappingConfigurationFieldNameOptions
    {
        IDictionary<string, string> MappingFieldNamesByKey { get; }
    }

    public interface IMappingConfigurationCoreOptions
    {
        List<DataResource> GetTags();
        bool UseSingleGridMappingTab { get; }
    }
}
