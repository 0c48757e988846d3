using System.Collections.Generic;

namespace ValreNex.Tactical.Common.DataUtilities
{
    /// <summary>
    /// This interface is to be implemented inside a Lookup handler such as LoadPairLookupByLineSection to provide the high-level
    /// implementation a way to inject in a dictionary of parameters from an XML mapping file that describes the "name" of a parameters
    /// needed to perform the load pair catalog lookup (for example, the SubMajorDescriptionName, or, the Level2DescriptionName)
    /// as the key of the dictionary paired with the "value" of the parameter, which is typically an <see cref="System.Int32"/> mapping
    /// to a <see cref="Measurements.MeasurementPath"/> when used in the <see cref="IXmlMappingFileReader"/> context.
    /// </summary>
    /// <remarks><para>For example, the XML configuration for the load pair lookup is as follows:</para>
    /// <code>
    /// <![CDATA[
    /// 		  <!--Define the same order as the enums:-->
    /// 		  <LoadPairLookupByMeasurementPath Key="50103">
    /// 				<Description>Lookup Load Pair By Measurement Path</Description>
    /// 				<Parameters>
    /// 					 <MajorDescriptionName>NetworkingPhysic</MajorDescriptionName>
    /// 					 <SubMajorDescriptionName>Power</SubMajorDescriptionName>
    /// 					 <Level2DescriptionName>PhasePowerDemand</Level2DescriptionName>
    /// 				</Parameters>
    /// 		  </LoadPairLookupByMeasurementPath>
    /// 
    /// ]>
    /// </code>
    /// <para>So, the dictionary "resolved" from all these definitions would look like:</para>
    /// <list type="bullet">
    /// <item>"MajorDescriptionName" paired to MeasurementPath.NetworkingPhysic</item>
    /// <item>"SubMajorDescriptionName" paired to MeasurementPath.Power</item>
    /// <item>"Level2DescriptionName" paired to MeasurementPath.PhasePowerDemand</item>
    /// </list></remarks>
    public interface IResourceMappingLookupParameters
    {
        /// <summary>
        /// This is the dictionary used to hold the parameters "name" for the lookup (key) and the == <see cref="int"/> (value)
        /// that was obtained from an XML mapping file.
        /// </summary>
        IDictionary<string, object> ResourceMappingLookupParameters { get; set; }
    }
}
