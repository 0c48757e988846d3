/*
 * Wraps one source-quantity mapping so a property grid can edit it as a single downstream pair,
 * and supplies the choices its drop-down editors show. One constructor edits a copy of an existing
 * mapping, and Commit writes the grid's changes back to the original; the other builds a new
 * mapping from a downstream name and a template quantity, which the caller reads back through
 * SourceQuantityMapping. Both constructors end by calling FillPropertyLists, which gathers
 * distinct, sorted choices from the StaticResourceMapper and adds the mapping's own current
 * values. The five list-box editor classes read those lists from the grid's selected
 * DownstreamMapping and preselect its current value.
 */
using JaldeMex.ETL.Core.Data.TypeEditors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using ValreNex.Tactical.Common.DateTimeUtilities;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// A class forming a downstream mapping
    /// </summary>
    public class DownstreamMapping
    {
        #region Constants

        /// <summary>
        /// Category name shared by all Source properties; the leading carriage-return character is
        /// part of the name, so changing it gives those properties a different category.
        /// </summary>
        private const string c_CategorySource = "\rSource";
        private const string c_CategoryQuantity = "Quantity";

        #endregion

        #region Localized Strings
        /// <summary>
        /// Message for the ArgumentException raised when the editing constructor receives a null
        /// mapping.
        /// </summary>
        private const String loc_ExceptionMsg_InvalidSQM = "Encountered a null SourceQuantityMapping parameter.";
        #endregion

        #region Properties

        /// <summary>
        /// Working mapping the grid edits: a copy for existing mappings, a fresh object for new
        /// ones.
        /// </summary>
        private SourceQuantityMapping m_sqm;
        /// <summary>
        /// Caller's mapping, written to only by Commit; it stays null for new mappings, so Commit
        /// does nothing for them.
        /// </summary>
        private SourceQuantityMapping m_originalSqm;
        /// <summary>
        /// Quantity the Quantity properties read and write; when it comes from m_sqm.Quantities,
        /// grid edits land directly inside m_sqm.
        /// </summary>
        private QuantityMapping m_qm;

        /// <summary>
        /// Set to true only by the constructor that builds a new mapping; it decides whether Commit
        /// writes anything.
        /// </summary>
        private bool m_isNew = false;

        /// <summary>
        /// Choice lists filled once by FillPropertyLists and read by the list-box editors.
        /// </summary>
        private List<String> m_sourceTypeList = new List<string>();
        private List<String> m_sourceNamespaceList = new List<string>();
        private List<String> m_quantityTypeList = new List<string>();
        private List<String> m_quantityNamespaceList = new List<string>();
        private List<String> m_quantityEndNameList = new List<string>();
        #endregion

        #region Constructors
        /// <summary>
        /// SourceQuantityMapping is just forwarded.  QuantityMapping can be a source-specific mapping or a 
        /// standard pair mapping.  In either case, they must be downstream mappings.  There's no need to handle this in
        /// the constructor, as there's no way to modify downstreamess anyway.
        /// </summary>
        public DownstreamMapping(StaticResourceMapper srm, SourceQuantityMapping sqm)
        {

            // The check runs before any field is set, so a null mapping leaves no partially built
            // object.
            if (sqm == null) { throw new ArgumentException(loc_ExceptionMsg_InvalidSQM); }

            m_originalSqm = sqm;
            // Edits go to the copy, so the original stays unchanged until Commit.
            m_sqm = this.Clone(sqm);
            // An empty or null quantity list leaves the clone with no quantities; the grid then
            // edits a detached quantity that Commit does not write back.
            m_qm = m_sqm.Quantities.Count > 0 ? m_sqm.Quantities[0] : new QuantityMapping();

            // Must run after m_sqm and m_qm are set, because FillPropertyLists reads the current
            // values through the properties that use them.
            this.FillPropertyLists(srm);
        }

        /// <summary>
        /// Provides a copy of the SourceQuantityMapping supplied to the DownstreamConstructor
        /// </summary>
        private SourceQuantityMapping Clone(SourceQuantityMapping sqm)
        {
            // Only the fields listed here are copied.
            SourceMapping sm = new SourceMapping();
            // Source fields are copied one by one into a new SourceMapping, so later edits to the
            // copy do not reach the original's Source.
            sm.IsDownstream = sqm.Source.IsDownstream;
            sm.StartID = sqm.Source.StartID;
            sm.ResourceType = sqm.Source.ResourceType;
            sm.StartName = sqm.Source.StartName;
            sm.EndName = sqm.Source.EndName;
            sm.StartNameSpace = sqm.Source.StartNameSpace;
            sm.Timezone = sqm.Source.Timezone;

            List<QuantityMapping> qmList = new List<QuantityMapping>();
            QuantityMapping qm = new QuantityMapping();
            // A null list, an empty list or a null first entry all leave qmList empty; only the
            // first quantity is ever copied, and any further quantities are dropped from the copy.
            if (sqm.Quantities != null && sqm.Quantities.Count > 0 && sqm.Quantities[0] != null)
            {
                qm.IsDownstream = sqm.Quantities[0].IsDownstream;
                qm.StartName = sqm.Quantities[0].StartName;
                qm.EndName = sqm.Quantities[0].EndName;
                qm.StartNameSpace = sqm.Quantities[0].StartNameSpace;
                qm.ResourceType = sqm.Quantities[0].ResourceType;
                qm.ScalingFactor = sqm.Quantities[0].ScalingFactor;
                qmList.Add(qm);
            }

            // Clone is called only from the editing constructor, so this marks the mapping as
            // existing.
            m_isNew = false;

            return new SourceQuantityMapping(sm, qmList);
        }


        /// <summary>
        /// Builds a new downstream mapping; qm acts only as a template, and a null qm fails on its
        /// first member access.
        /// </summary>
        public DownstreamMapping(StaticResourceMapper srm, String downstreamName, QuantityMapping qm)
        {

            // StartID and ResourceType stay at SourceMapping's defaults; the other source fields
            // come from downstreamName and the template quantity.
            SourceMapping sm = new SourceMapping();
            sm.IsDownstream = true;
            sm.StartName = downstreamName;
            // The source's end name is taken from the quantity's end name, not from
            // downstreamName.
            sm.EndName = qm.EndName;
            sm.StartNameSpace = qm.StartNameSpace;
            // New mappings default to the standard name of IONTimeZoneBase.CurrentTimeZone; the
            // grid's TimezoneEditor can change it afterwards.
            sm.Timezone = IONTimeZoneBase.CurrentTimeZone.StandardName;

            // A new QuantityMapping is built, so edits never reach the template qm; StartID is not
            // copied and keeps the default.
            m_qm = new QuantityMapping();
            m_qm.IsDownstream = true;
            m_qm.StartName = downstreamName;
            m_qm.EndName = qm.EndName;
            m_qm.StartNameSpace = qm.StartNameSpace;
            m_qm.ResourceType = qm.ResourceType;
            m_qm.ScalingFactor = qm.ScalingFactor;

            List<QuantityMapping> qmList = new List<QuantityMapping>();
            // m_qm itself goes into the list, so Quantity property edits appear in
            // m_sqm.Quantities[0].
            qmList.Add(m_qm);

            m_sqm = new SourceQuantityMapping(sm, qmList);
            // m_originalSqm stays null here; callers get the result through SourceQuantityMapping
            // instead of Commit.
            m_isNew = true;
            this.FillPropertyLists(srm);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Browsable(false) hides this and the other non-editable members from the property grid.
        /// </summary>
        [Browsable(false)]
        public SourceQuantityMapping SourceQuantityMapping { get { return m_sqm; } }

        [Browsable(false)]
        public bool IsNew { get { return m_isNew; } }

        [Category(c_CategorySource)]
        [Description("The ID of the source in the extract data store. For many extract tasks, this field is optional.")]
        [DisplayName("Source Start ID")]
        public string SourceStartID { get { return m_sqm.Source.StartID; } set { m_sqm.Source.StartID = value; } }

        [Category(c_CategorySource)]
        [Description("The type of the source in the extract data store. For many extract tasks, this field is optional.")]
        [DisplayName("Source Type")]
        [Editor(typeof(SourceTypesListBoxEditor), typeof(UITypeEditor))]
        public string SourceType { get { return m_sqm.Source.ResourceType; } set { m_sqm.Source.ResourceType = value; } }

        [Category(c_CategorySource)]
        [Description("The namespace of the source in the extract data store. For many extract tasks, this field is optional.")]
        [DisplayName("Source Namespace")]
        [Editor(typeof(SourceNamespacesListBoxEditor), typeof(UITypeEditor))]
        public string SourceStartNameSpace { get { return m_sqm.Source.StartNameSpace; } set { m_sqm.Source.StartNameSpace = value; } }

        /// <summary>
        /// ReadOnly(true) stops edits in the grid only; code can still use the public setter.
        /// </summary>
        [Category(c_CategorySource)]
        [Description("The name of the source in the extract task's data store.")]
        [DisplayName("Source Start Name")]
        [ReadOnly(true)]
        public string SourceStartName { get { return m_sqm.Source.StartName; } set { m_sqm.Source.StartName = value; } }

        [Category(c_CategorySource)]
        [Description("The name of the source you are targeting in the load task's data store.")]
        [DisplayName("Source End Name")]
        public virtual string SourceEndName { get { return m_sqm.Source.EndName; } set { m_sqm.Source.EndName = value; } }

        [Category(c_CategorySource)]
        [Description("Source Timezone")]
        [DisplayName("Timezone")]
        [Editor(typeof(JaldeMex.ETL.Core.Data.TypeEditors.TimezoneEditor), typeof(UITypeEditor))]
        public string SourceTimezone { get { return m_sqm.Source.Timezone; } set { m_sqm.Source.Timezone = value; } }

        /// <summary>
        /// Reads and writes m_qm, so for a mapping with no quantities it edits the detached
        /// quantity.
        /// </summary>
        [Category(c_CategoryQuantity)]
        [Description("The quantity ID in the extract data store. For many extract tasks, this field is optional.")]
        [DisplayName("Quantity Start ID")]
        public string QuantityStartID { get { return m_qm.StartID; } set { m_qm.StartID = value; } }

        [Category(c_CategoryQuantity)]
        [Description("The quantity type in the extract data store. For many extract tasks, this field is optional.")]
        [DisplayName("Quantity Type")]
        [Editor(typeof(QuantityTypesListBoxEditor), typeof(UITypeEditor))]
        public string QuantityType { get { return m_qm.ResourceType; } set { m_qm.ResourceType = value; } }

        [Category(c_CategoryQuantity)]
        [Description("The namespace of the quantity in the extract data store. For many extract tasks, this field is optional.")]
        [DisplayName("Quantity Namespace")]
        [Editor(typeof(QuantityNamespacesListBoxEditor), typeof(UITypeEditor))]
        public string QuantityStartNameSpace { get { return m_qm.StartNameSpace; } set { m_qm.StartNameSpace = value; } }

        [Category(c_CategoryQuantity)]
        [Description("The name of the quantity in the extract task's data store.")]
        [DisplayName("Quantity Start Name")]
        [ReadOnly(true)]
        public string QuantityStartName { get { return m_qm.StartName; } set { m_qm.StartName = value; } }

        [Category(c_CategoryQuantity)]
        [Description("The name of the quantity in the load task's data store.")]
        [DisplayName("Quantity End Name")]
        [Editor(typeof(QuantityEndNamesListBoxEditor), typeof(UITypeEditor))]
        public virtual string QuantityEndName { get { return m_qm.EndName; } set { m_qm.EndName = value; } }

        /// <summary>
        /// Copied back by Commit along with the other quantity fields, but only when the original
        /// has a first quantity.
        /// </summary>
        [Category(c_CategoryQuantity)]
        [Description("Values extracted for this source and quantity will be multiplied by this value before being loaded into the destination data store.")]
        [DisplayName("Quantity Scaling Factor")]
        public double ScalingFactor { get { return m_qm.ScalingFactor; } set { m_qm.ScalingFactor = value; } }


        /// <summary>
        /// Returns the list itself rather than a copy; the editors copy its items into the ListBox
        /// with ToArray.
        /// </summary>
        [Browsable(false)]
        public List<String> SourceTypeList { get { return m_sourceTypeList; } }
        [Browsable(false)]
        public List<string> SourceNamespaceList { get { return m_sourceNamespaceList; } }
        [Browsable(false)]
        public List<string> QuantityTypeList { get { return m_quantityTypeList; } }
        [Browsable(false)]
        public List<string> QuantityNamespaceList { get { return m_quantityNamespaceList; } }
        [Browsable(false)]
        public List<string> QuantityEndNameList { get { return m_quantityEndNameList; } }

        /// <summary>
        /// Commit copies the edited values back into the original mapping only when editing an
        /// existing one. QuantityStartID stays out of this copy.
        /// </summary>
        public void Commit()
        {
            // Writes happen only for an existing mapping whose original was kept; new mappings
            // return without change.
            if (!IsNew && m_originalSqm != null)
            {
                // Each value is read through its property, so the write-back takes whatever the
                // grid last set on m_sqm and m_qm.
                m_originalSqm.Source.StartID = SourceStartID;
                m_originalSqm.Source.ResourceType = SourceType;
                m_originalSqm.Source.StartName = SourceStartName;
                m_originalSqm.Source.EndName = SourceEndName;
                m_originalSqm.Source.StartNameSpace = SourceStartNameSpace;
                m_originalSqm.Source.Timezone = SourceTimezone;
                // If the original has no usable first quantity, all quantity edits are discarded
                // while source edits are still written.
                if (m_originalSqm.Quantities != null &&
                    m_originalSqm.Quantities.Count > 0 &&
                    m_originalSqm.Quantities[0] != null)
                {
                    m_originalSqm.Quantities[0].StartName = QuantityStartName;
                    m_originalSqm.Quantities[0].EndName = QuantityEndName;
                    m_originalSqm.Quantities[0].StartNameSpace = QuantityStartNameSpace;
                    m_originalSqm.Quantities[0].ResourceType = QuantityType;
                    m_originalSqm.Quantities[0].ScalingFactor = ScalingFactor;
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Adds the trimmed type and namespace of one source to the sets; empty or whitespace-only
        /// values are skipped, and a value already present after trimming is not added twice.
        /// </summary>
        private static void AddSourceProperties(SourceMapping sm, ref SortedDictionary<string, int> sourceTypes, ref SortedDictionary<string, int> sourceNamespaces)
        {
            string tempResourceType = sm.ResourceType.Trim();
            if (!string.IsNullOrEmpty(tempResourceType) && !sourceTypes.ContainsKey(tempResourceType))
            {
                // The int value is only a placeholder; only the sorted keys are used later.
                sourceTypes.Add(tempResourceType, 1);
            }

            string tempStartNameSpace = sm.StartNameSpace.Trim();
            if (!string.IsNullOrEmpty(tempStartNameSpace) && !sourceNamespaces.ContainsKey(tempStartNameSpace))
            {
                sourceNamespaces.Add(tempStartNameSpace, 1);
            }

        }

        private static void AddQuantityProperties(List<QuantityMapping> qmList, ref SortedDictionary<string, int> quantityTypes, ref SortedDictionary<string, int> quantityNamespaces, ref SortedDictionary<string, int> quantityEndNames)
        {
            // Handles each quantity in the list with the same trim, skip-empty and skip-duplicate
            // rule as AddSourceProperties, for type, namespace and end name.
            foreach (QuantityMapping qm in qmList)
            {
                string tempResourceType = qm.ResourceType.Trim();
                if (!string.IsNullOrEmpty(tempResourceType) && !quantityTypes.ContainsKey(tempResourceType))
                {
                    quantityTypes.Add(tempResourceType, 1);
                }

                string tempStartNameSpace = qm.StartNameSpace.Trim();
                if (!string.IsNullOrEmpty(tempStartNameSpace) && !quantityNamespaces.ContainsKey(tempStartNameSpace))
                {
                    quantityNamespaces.Add(tempStartNameSpace, 1);
                }

                string tempEndName = qm.EndName.Trim();
                if (!string.IsNullOrEmpty(tempEndName) && !quantityEndNames.ContainsKey(tempEndName))
                {
                    quantityEndNames.Add(tempEndName, 1);
                }

            }
        }

        /// <summary>
        /// Adds the value as given, without trimming, so it can sit beside a trimmed entry that
        /// differs only by surrounding spaces.
        /// </summary>
        private static void AddProperty(string name, ref SortedDictionary<string, int> sdic)
        {
            if (!string.IsNullOrEmpty(name) && !sdic.ContainsKey(name))
            {
                sdic.Add(name, 1);
            }
        }

        /// <summary>
        /// Collects distinct values from the mapper's source mappings, source-quantity mappings,
        /// end quantity selections and quantity mappings, then adds this mapping's own values, and
        /// appends the keys in sorted order to the five lists.
        /// </summary>
        private void FillPropertyLists(StaticResourceMapper srm)
        {
            SortedDictionary<string, int> sourceTypes = new SortedDictionary<string, int>();
            SortedDictionary<string, int> sourceNamespaces = new SortedDictionary<string, int>();
            SortedDictionary<string, int> quantityTypes = new SortedDictionary<string, int>();
            SortedDictionary<string, int> quantityNamespaces = new SortedDictionary<string, int>();
            SortedDictionary<string, int> quantityEndNames = new SortedDictionary<string, int>();

            foreach (SourceMapping sm in srm.SourceMappings)
            {
                AddSourceProperties(sm, ref sourceTypes, ref sourceNamespaces);
            }

            // Sources nested inside source-quantity pairs count as well as the standalone source
            // mappings.
            foreach (SourceQuantityMapping sqm in srm.SourceQuantityMappings)
            {
                AddSourceProperties(sqm.Source, ref sourceTypes, ref sourceNamespaces);
            }

            foreach (string endName in srm.EndQuantitySelections)
            {
                // End quantity selections go in untrimmed and before any quantity end names, so
                // later matching end names are skipped by the ContainsKey checks.
                quantityEndNames.Add(endName, 1);
            }

            AddQuantityProperties(srm.QuantityMappings, ref quantityTypes, ref quantityNamespaces, ref quantityEndNames);

            foreach (SourceQuantityMapping sqm in srm.SourceQuantityMappings)
            {
                AddQuantityProperties(sqm.Quantities, ref quantityTypes, ref quantityNamespaces, ref quantityEndNames);
            }

            //add some properties manually

            AddProperty(this.SourceType, ref sourceTypes);
            // The current values are added so each drop-down can list, and therefore preselect,
            // the value the mapping already holds even if the mapper lacks it.
            AddProperty(this.SourceStartNameSpace, ref sourceNamespaces);
            AddProperty(this.QuantityType, ref quantityTypes);
            AddProperty(this.QuantityStartNameSpace, ref quantityNamespaces);
            AddProperty(this.QuantityEndName, ref quantityEndNames);

            // SortedDictionary keys come out in ascending order, so each list is sorted; the lists
            // are appended to, not replaced, and only the constructors call this method.
            m_sourceTypeList.AddRange(new List<string>(sourceTypes.Keys).ToArray());
            m_sourceNamespaceList.AddRange(new List<string>(sourceNamespaces.Keys).ToArray());
            m_quantityTypeList.AddRange(new List<string>(quantityTypes.Keys).ToArray());
            m_quantityNamespaceList.AddRange(new List<string>(quantityNamespaces.Keys).ToArray());
            m_quantityEndNameList.AddRange(new List<string>(quantityEndNames.Keys).ToArray());
        }

        #endregion
    }

    /// <summary>
    /// Drop-down editor for SourceType; the other four editors follow the same pattern for their
    /// own list and property.
    /// </summary>
    class SourceTypesListBoxEditor : BaseListBoxEditor
    {
        protected override void FillInList(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, System.Windows.Forms.ListBox listBox)
        {
            // The cast assumes the grid's selected object is a DownstreamMapping.
            DownstreamMapping dsm = (DownstreamMapping)context.Instance;
            listBox.Items.AddRange(dsm.SourceTypeList.ToArray());
            // Selecting by value highlights the current entry, which FillPropertyLists has put in
            // the list whenever it is non-empty.
            listBox.SelectedItem = dsm.SourceType;
        }
    }

    class SourceNamespacesListBoxEditor : BaseListBoxEditor
    {
        protected override void FillInList(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, System.Windows.Forms.ListBox listBox)
        {
            DownstreamMapping dsm = (DownstreamMapping)context.Instance;
            listBox.Items.AddRange(dsm.SourceNamespaceList.ToArray());
            listBox.SelectedItem = dsm.SourceStartNameSpace;
        }
    }

    class QuantityTypesListBoxEditor : BaseListBoxEditor
    {
        protected override void FillInList(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, System.Windows.Forms.ListBox listBox)
        {
            DownstreamMapping dsm = (DownstreamMapping)context.Instance;
            listBox.Items.AddRange(dsm.QuantityTypeList.ToArray());
            listBox.SelectedItem = dsm.QuantityType;
        }
    }

    class QuantityNamespacesListBoxEditor : BaseListBoxEditor
    {
        protected override void FillInList(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, System.Windows.Forms.ListBox listBox)
        {
            DownstreamMapping dsm = (DownstreamMapping)context.Instance;
            listBox.Items.AddRange(dsm.QuantityNamespaceList.ToArray());
            listBox.SelectedItem = dsm.QuantityStartNameSpace;
        }
    }

    class QuantityEndNamesListBoxEditor : BaseListBoxEditor
    {
        protected override void FillInList(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, System.Windows.Forms.ListBox listBox)
        {
            DownstreamMapping dsm = (DownstreamMapping)context.Instance;
            listBox.Items.AddRange(dsm.QuantityEndNameList.ToArray());
            listBox.SelectedItem = dsm.QuantityEndName;
        }
    }

}
