using System;
using static SOLMEREX.Form_Creator.FormGen;
using SQLite;

namespace SOLMEREX.Models
{
    /// <summary>
    /// The form required to view the HACCP Manual document.
    /// </summary>
    [FormDetails("HACCPManual", "HACCP Manual Form", "HACCP Manual", "book-open",0xf518)]
    public class HACCPManual
    {
        /// <summary>
        /// Gets or sets the HACCP manual identifier.
        /// </summary>
        /// <value>The HACCP manual identifier.</value>
        [PrimaryKey]
        public Guid HACCPManualID { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Gets or sets the title of the link provided.
        /// </summary>
        /// <value>The title.</value>

        [ListGenerator("Title", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.ShortString, "Title", 0, true)]
        public string Title { get; set; } = String.Empty;

        /// <summary>
        /// Gets or sets the link.
        /// </summary>
        /// <value>The link.</value>

        [ListGenerator("Link", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.ShortString, "Link", 1, required: true, defaultValue:"http://")]
        public string Link { get; set; } = string.Empty;
    }
}
