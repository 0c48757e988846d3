using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;

namespace JaldeMex.ETL.Core
{
    public abstract class FileLoadTask : LoadTask
    {
		/// <summary>
		/// Date stamp used in file names; hyphens replace colons, which are not allowed in Windows
		/// file names.
		/// </summary>
		private const string c_DateStampFormatDefault = "yyyy-MM-dd HH-mm-ss-ffff";
		private const string c_DateFormatDefault = "yyyy-MM-dd HH:mm:ss.ffff";
		
		private FileOutputType m_OutputType = FileOutputType.UniqueName;
		private string m_OutputFolder = @"C:\";
		private bool m_WriteHeaderRow = true;
		private string m_FileName = "output";
		private string m_DateStampFormat = c_DateStampFormatDefault;
		private string m_FileNameExtension = "csv";
		private string m_DateFormat = c_DateFormatDefault;

        public enum FileOutputType
        {
            /// <summary>
            /// Overwrite reuses FileName each run; UniqueName uses a new GUID; DateCoded uses the
            /// current time in DateStampFormat.
            /// </summary>
            Overwrite,   //file is overwritten
            UniqueName,  //file with unique name is always created
            DateCoded   //one file per date (YYYY-MM-DD, minimum resolution)
        }

        #region Accessors

        /// <summary>
        /// Path to the what folder to store the output to. Ends with a delimiter.
        /// </summary>
        [System.Xml.Serialization.XmlElement("OutputFolder")]
        [System.ComponentModel.Category("General Settings")]
        [System.ComponentModel.Description("Path to save the output to.")]
        [System.ComponentModel.DisplayName("Output Folder")]
        [System.ComponentModel.Editor(typeof(JaldeMex.ETL.Core.PathSelectionEditor), typeof(UITypeEditor))]
        public string OutputFolder
        {
            get
            {
                //Make sure the string has a Directory Separator character as the last character.
                if (m_OutputFolder != null && m_OutputFolder.Length > 0)
                {
                    // The getter appends the separator to the stored field, so after the first
                    // read the stored value already ends in it. An empty or null folder is
                    // returned as it is.
                    char c = m_OutputFolder.Substring(m_OutputFolder.Length - 1, 1)[0];

                    //If it doesn't have a slash, add it through the property since we are accessing it here.
                    if (c != System.IO.Path.DirectorySeparatorChar)
                    {
                        // File names are appended straight after this value, so without the
                        // separator "C:\out" plus "x.csv" would give "C:\outx.csv".
                        this.m_OutputFolder += System.IO.Path.DirectorySeparatorChar.ToString();
                    }
                }

                return m_OutputFolder;
            }
            set
            {
                m_OutputFolder = value;
            }
        }

        /// <summary>
        /// Whether or not to write a header row using our standardized names. This will be true by default.
        /// </summary>
        [System.Xml.Serialization.XmlElement("HeaderRow")]
        [System.ComponentModel.Category("General Settings")]
        [System.ComponentModel.Description("Include a header row with standard names?")]
        [System.ComponentModel.DisplayName("Header Row")]
        public bool WriteHeaderRow
        {
            get
            {
                return m_WriteHeaderRow;
            }
            set
            {
                m_WriteHeaderRow = value;
            }
        }

        /// <summary>
        /// How to output the name of the file.
        /// </summary>
        [System.Xml.Serialization.XmlElement("OutputType")]
        [System.ComponentModel.Category("General Settings")]
        [System.ComponentModel.Description("How to output the file. There are three options: \"Overwrite\" overwrites the previously created file. \"UniqueName\" creates a unique filename each time. The name is a GUID. \"DateCoded\" names the file based on the current date and time.")]
        [System.ComponentModel.DisplayName("File Output Strategy")]
        public FileOutputType OutputType
        {
            get
            {
                return m_OutputType;
            }
            set
            {
                m_OutputType = value;
            }
        }

        /// <summary>
        /// Extension of the file.
        /// </summary>
        [System.Xml.Serialization.XmlElement("FileNameExtension")]
        [System.ComponentModel.Category("General Settings")]
        [System.ComponentModel.Description("The file name extension to use, such as \"CSV\" for comma-separated-value files.")]
        [System.ComponentModel.DisplayName("File name extension")]
        public string FileNameExtension
        {
            get
            {
                return m_FileNameExtension;
            }
            set
            {
                m_FileNameExtension = value;
            }
        }

        /// <summary>
        /// Format used for the date stamp in the file name, such as yyyy-mm-dd hh-mm, which would be one minute resolution.
        /// This can be overriden by the subclass as needed but defaults to yyyy-MM-dd HH-mm-ss-ffff.
        /// </summary>
        [System.Xml.Serialization.XmlElement("DateStampFormat")]
        [System.ComponentModel.Category("Settings for specific file output types")]
        [System.ComponentModel.Description("For the \"DateCoded\" File Output Strategy . The format string for the output file.")]
        [System.ComponentModel.DisplayName("Date Stamp Format")]
        [System.ComponentModel.Editor(typeof(string), typeof(string))]
        public string DateStampFormat
        {
            get
            {
                return m_DateStampFormat;
            }
            set
            {
                m_DateStampFormat = value;
            }
        }

        /// <summary>
        /// Date format string to use when writing dates to the file. Defaults to yyyy-MM-dd HH:mm:ss.ffff
        /// </summary>
        [System.Xml.Serialization.XmlElement("DateFormat")]
        [System.ComponentModel.Category("General Settings")]
        [System.ComponentModel.Description("The date format to use when writing dates to the file.")]
        [System.ComponentModel.DisplayName("Date Format")]
        [System.ComponentModel.Editor(typeof(string), typeof(string))]
        public string DateFormat
        {
            get
            {
                return m_DateFormat;
            }
            set
            {
                m_DateFormat = value;
            }
        }

        /// <summary>
        /// For our overwrite option
        /// default to output in case the designer doesnt specify the filename
        /// </summary>
        [System.Xml.Serialization.XmlElement("FileName")]
        [System.ComponentModel.Category("Settings for specific file output types")]
        [System.ComponentModel.Description("For the \"Overwrite\" File Output Strategy. The name of the file (without an extension).")]
        [System.ComponentModel.DisplayName("File Name")]
        public string FileName
        {
            get
            {
                return m_FileName;
            }
            set
            {
                m_FileName = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Calculate the new filename based on our output file setting.
        /// </summary>
        /// <returns></returns>
        protected virtual string CalculateFileName()
        {
            return this.CalculateFileName(string.Empty);
        }

        /// <summary>
        /// Flexible internal method to calculate the new filename.
        /// </summary>
        /// <param name="suffix"></param>
        /// <returns></returns>
        protected virtual string CalculateFileName(char suffix)
        {
            // A char suffix is turned into a one-character string, for example '2' gives "2".
            string csuffix = new string(suffix, 1);
            return this.CalculateFileName(csuffix);
        }

        /// <summary>
        /// Flexible internal method to calculate the new filename.
        /// </summary>
        /// <param name="suffix"></param>
        /// <returns></returns>
        protected virtual string CalculateFileName(string suffix)
        {
            string name;

            switch (this.OutputType)
            {
                case FileOutputType.UniqueName:
                    name = System.Guid.NewGuid().ToString();
                    break;

                case FileOutputType.DateCoded:
                    // With the default format, a file written at 14:05:09.1234 on 2024-03-01 is
                    // named "2024-03-01 14-05-09-1234".
                    name = DateTime.Now.ToString(this.DateStampFormat);
                    break;
                case FileOutputType.Overwrite:
                    name = this.m_FileName;
                    break;
                default:
                    // Reached only for an enum value outside the three declared ones, for example
                    // an int cast to FileOutputType.
                    throw new System.ApplicationException("Unknown FileOutputType: " + this.OutputType);
            }

            // The suffix and extension are added after sanitizing, so they are not cleaned.
            // Example: folder "C:\out\", name "output", suffix "001" and extension "csv" give
            // "C:\out\output001.csv".
            string fullname = this.OutputFolder + this.SanitizeFileName(name) + suffix + "." + this.FileNameExtension;

            return fullname;
        }

		/// <summary>
		/// Calculate a unique filename for the minimum resolution based on the output type enum.
		/// </summary>
		/// <returns>Calculated filename.</returns>
		protected virtual string CalculateUniqueDateCodedFileName()
		{			
			string fname = CalculateFileName();
			int tries = 0;
			
			// The loop runs only when the base name already exists; suffixes "000", "001" and so
			// on are tried in order.
			while (System.IO.File.Exists(fname))
			{
				string snum = string.Format("{0:D3}", tries);
				string newfname = CalculateFileName(snum);

				//exit conditions
                if (!System.IO.File.Exists(newfname))
                {
                    fname = newfname;
                    break;
                }
                
                // After 1001 failed suffixes (000 to 1000), the method throws instead of looping
                // forever.
                if(tries < 1000)
                {
					tries++;
				}
				else
				{
					throw new System.ApplicationException("Could not create unique file name based on "+fname+".");
				}
			}

			return fname;
		}

        /// <summary>
        /// Strips any illegal filename characters from the filename to make sure
        /// it is valid for the filesystem.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        protected virtual string SanitizeFileName(string fileName)
        {
            // Trimming comes first, so a name made only of spaces ends up empty and becomes
            // "blank".
            fileName = fileName.Trim();
            char[] illegalFileNameChars = System.IO.Path.GetInvalidFileNameChars();

            foreach (char illegalFileNameChar in illegalFileNameChars)
            {
                if (fileName.IndexOf(illegalFileNameChar) > -1)
                {
                    fileName = fileName.Replace(illegalFileNameChar.ToString(), string.Empty);
                }
            }

            // A name of only illegal characters would leave just the suffix and extension, so the
            // placeholder "blank" keeps a usable file name.
            if (fileName.Length == 0)
            {
                fileName = "blank";
            }

            return fileName;
        }
        #endregion
    }
    
}
