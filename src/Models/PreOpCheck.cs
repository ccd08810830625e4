/*
 * Defines the record for a pre-operation hygiene check, kept as a sqlite-net table row and
 * described to the FormGen form and list builders by attributes on each property. Each check holds
 * a generated Guid key, a location and an operator picked through lookups, a run of two-choice
 * checklist answers stored as text, a corrective action, a picture and a signature. The integer in
 * each FormGenerator rises from 0 at Location to 27 at Signature in declaration order. The class
 * holds no methods, only settable properties.
 */
using static SOLMEREX.Form_Creator.FormGen;
using System;

namespace SOLMEREX.Models
{
    /// <summary>
    /// FormDetails takes an identifier equal to the class name, a title, a shorter caption, an icon
    /// name and a number; the other two models in this document pass the same five arguments in the
    /// same order.
    /// </summary>
    [FormDetails("PreOpCheck", "Pre-Op Check", "Pre-Op Check", "check-circle", 0xf058)]
    public class PreOpCheck
    {
        /// <summary>
        /// The initializer gives each new instance its own Guid, so a check can be inserted without
        /// setting an ID, while a row read back gets its stored key through the setter.
        /// </summary>
        [SQLite.PrimaryKey]
        public Guid PreOpCheckID { get; set; } = Guid.NewGuid();
        /// <summary>
        /// Location is entered through an autocomplete tied to the PalletLocation lookup on its
        /// fldPalletLocationDescription column, and the property holds the text as a string rather
        /// than a Guid reference to that row.
        /// </summary>
        [LookUpList(typeof(PalletLocation), "PalletLocation", "fldPalletLocationDescription")]
        [ListGenerator("Location",ListItemTypeEnum.Label,true)]
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Location", 0, false)]
        public string Location { get; set; } = string.Empty;
        /// <summary>
        /// Operator uses the same lookup pattern against the Operator type's fldOperatorName
        /// column, but passes false as the last ListGenerator argument where Location passes true.
        /// </summary>
        [LookUpList(typeof(Operator), "Operator", "fldOperatorName")]
        [ListGenerator("Operator", ListItemTypeEnum.Label, false)]
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Operator", 1, false)]
        public string Operator { get; set; } = string.Empty;
        /// <summary>
        /// Amenities opens the checklist: every property from here through PHMeter is a RadioGroup
        /// offering ACCEPTABLE and UNACCEPTABLE, and each starts as an empty string, so an
        /// unanswered item is never null and never equals either choice.
        /// </summary>
        [ListGenerator("Amenities", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Amenities", 2, false, "ACCEPTABLE", "UNACCEPTABLE")]
        public string Amenities { get; set; } = string.Empty;
        /// <summary>
        /// The caption text is passed twice, once to ListGenerator and once to FormGenerator;
        /// changing one without the other gives the list and the form different wording for the
        /// same item.
        /// </summary>
        [ListGenerator("Work Area clean no evidence of pests", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Work Area clean no evidence of pests", 3, false, "ACCEPTABLE", "UNACCEPTABLE")]
        public string WorkAreaClean { get; set; } = string.Empty;
        [ListGenerator("Hand basins are clean and accessible; hand drying facilities / soap available",ListItemTypeEnum.Label,true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Hand basins are clean and accessible; hand drying facilities / soap available", 4, false, "ACCEPTABLE", "UNACCEPTABLE")]
        public string  HandBasins { get; set; } = string.Empty;
        [ListGenerator("Bench tops, counters and supports are clean and in good repair",ListItemTypeEnum.Label,true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Bench tops, counters and supports are clean and in good repair", 5, false, "ACCEPTABLE", "UNACCEPTABLE")]
        public string  BenchTopsClean { get; set; } = string.Empty;
        [ListGenerator("Knives and gloves clean",ListItemTypeEnum.Label,true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Knives and gloves clean", 6, false, "ACCEPTABLE", "UNACCEPTABLE")]
        public string  KnivesGlovesClean { get; set; } = string.Empty;
        [ListGenerator("All machinery incl. mincer and tumblers clean & in good repair", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "All machinery incl. mincer and tumblers clean & in good repair", 7, false, "ACCEPTABLE", "UNACCEPTABLE")]
        public string  AllMachinery { get; set; } = string.Empty;
        [ListGenerator("Coolrooms/Freezers incl. door handles and seals are clean and in good repair", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Coolrooms/Freezers incl. door handles and seals are clean and in good repair", 8, false, "ACCEPTABLE", "UNACCEPTABLE")]
        public string  CoolroomsFreezers { get; set; } = string.Empty;
        [ListGenerator("Ceilings and overhead structures clean and in good repair", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Ceilings and overhead structures clean and in good repair", 9, false, "ACCEPTABLE", "UNACCEPTABLE")]
        public string  CeilingsOverhead { get; set; } = string.Empty;
        [ListGenerator("Walls, doors, door handles and switches clean and in good repair", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Walls, doors, door handles and switches clean and in good repair", 10, false, "ACCEPTABLE", "UNACCEPTABLE")]
        public string  WallsDoors { get; set; } = string.Empty;
        [ListGenerator("Drainage system working with grates fitted and in good repair", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Drainage system working with grates fitted and in good repair", 11, false, "ACCEPTABLE", "UNACCEPTABLE")]
        public string  DrainageSystem { get; set; } = string.Empty;
        [ListGenerator("Floors clean and in good repair",ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Floors clean and in good repair", 12, false, "ACCEPTABLE", "UNACCEPTABLE")]
        public string  FloorsClean { get; set; } = string.Empty;
        /// <summary>
        /// The stored answer is the exact choice text, so code reading these fields compares
        /// against the literal ACCEPTABLE and UNACCEPTABLE strings given here.
        /// </summary>
        [ListGenerator("Loading, storage areas clean & in good repair",ListItemTypeEnum.Label,true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Loading, storage areas clean & in good repair", 14, false, "ACCEPTABLE", "UNACCEPTABLE")]
        public string  LoadingStorage { get; set; } = string.Empty;
        [ListGenerator("Ingredients and product stored to prevent contamination", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Ingredients and product stored to prevent contamination", 15, false, "ACCEPTABLE", "UNACCEPTABLE")]
        public string  IngredientsProducts { get; set; } = string.Empty;
        [ListGenerator("Inedible material is stored in identified containers", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Inedible material is stored in identified containers", 16, false, "ACCEPTABLE", "UNACCEPTABLE")]
        public string  InedibleMaterial { get; set; } = string.Empty;
        [ListGenerator("Cleaning equipment clean and stored to prevent contamination", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Cleaning equipment clean and stored to prevent contamination", 17, false, "ACCEPTABLE", "UNACCEPTABLE")]
        public string  CleaningEquipment { get; set; } = string.Empty;
        [ListGenerator("Raw and ready-to-eat product stored to prevent cross-contamination", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Raw and ready-to-eat product stored to prevent cross-contamination", 18, false, "ACCEPTABLE", "UNACCEPTABLE")]
        public string  RawReadyToEat { get; set; } = string.Empty;
       
        [ListGenerator("Packaging clean and stored to prevent contamination", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Packaging clean and stored to prevent contamination", 19, false, "ACCEPTABLE", "UNACCEPTABLE")]
        public string  PackagingClean { get; set; } = string.Empty;
        [ListGenerator("Allergens stored to prevent cross-contamination", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Allergens stored to prevent cross-contamination", 20, false, "ACCEPTABLE", "UNACCEPTABLE")]
        public string  AllergensStored { get; set; } = string.Empty;
        [ListGenerator("Food delivery vehicle maintained and in good repair", ListItemTypeEnum.Label,true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Food delivery vehicle maintained and in good repair", 21, false, "ACCEPTABLE","UNACCEPTABLE")]
        public string  FoodDelivery { get; set; } = string.Empty;
        [ListGenerator("Are all scales clean and in good working order? (can use test weight)",ListItemTypeEnum.Label,true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Are all scales clean and in good working order? (can use test weight)", 22, false, "ACCEPTABLE", "UNACCEPTABLE")]
        public string  AllScalesClean { get; set; } = string.Empty;
        [ListGenerator("No pest activity", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "No pest activity", 23, false, "ACCEPTABLE", "UNACCEPTABLE")]
        public string  NoPestActvity { get; set; } = string.Empty;
        /// <summary>
        /// PHMeter is the last two-choice item; the fields after it use other component types.
        /// </summary>
        [ListGenerator("ph meter calibrated with buffers", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "ph meter calibrated with buffers", 24, false, "ACCEPTABLE","UNACCEPTABLE")]
        public string  PHMeter { get; set; } = string.Empty;
        /// <summary>
        /// CorrectiveAction has no initializer, so unlike the checklist answers it stays null until
        /// a value is assigned.
        /// </summary>
        [ListGenerator("Corrective Action", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.ShortString, "Corrective Action", 25, false)]
        public string CorrectiveAction { get; set; }
        /// <summary>
        /// Picture holds raw image bytes from a file picker and is null when no image was chosen;
        /// its ListGenerator flag is false.
        /// </summary>
        [ListGenerator("Picture", ListItemTypeEnum.Label, false)]
        [FormGenerator(ComponentTypeEnum.PictureFilePicker, "Picture", 26, false)]
        public byte[] Picture { get; set; }
        /// <summary>
        /// Signature is stored as bytes and uses the Signature item type for both the list and the
        /// form, as the final field at index 27.
        /// </summary>
        [ListGenerator("Signature",ListItemTypeEnum.Signature,true)]
        [FormGenerator(ComponentTypeEnum.Signature, "Signature", 27, false)]
        public byte[] Signature { get; set; }

    }
}
