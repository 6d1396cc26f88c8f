/*
 * Survey creation contract in which every property is marked Required. Summary is capped at 2000
 * characters, the two URLs at 512, and MainBranch has no cap.
 */
using Bravarel.Data.Meta;
using System;
using System.ComponentModel.DataAnnotations;

namespace Bravarel.Data.Incidents
{
    public interface ICreateSurvey
    {
        /// <summary>
        /// The value types are nullable so that Required can fail. A non-nullable Guid or bool
        /// always holds a value and would always pass.
        /// </summary>
        [Required]
        Guid? CustomerID { get; set; }
        [Required]
        Guid? UserID { get; set; }
        [Required]
        Frequency? Frequency { get; set; }
        [Required]
        Periodicity? Periodicity { get; set; }
        [Required]
        bool? MultipleIssues { get; set; }
        [Required]
        short? ReproducibilityID { get; set; }
        [Required]
        [MaxLength(2000, ErrorMessage = "Exceeded maximum length.")]
        string Summary { get; set; }
        [Required]
        [MaxLength(512, ErrorMessage = "Exceeded maximum length.")]
        string SourceControlUrl { get; set; }
        [Required]
        string MainBranch { get; set; }
        [Required]
        [MaxLength(512, ErrorMessage = "Exceeded maximum length.")]
        string ApplicationInsightsUrl { get; set; }
        [Required]
        bool? JumpStartGuideConsent { get; set; }
        [Required]
        short? DefaultUrgencyID { get; set; }
    }
}
