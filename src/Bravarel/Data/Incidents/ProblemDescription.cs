using System;
using System.ComponentModel.DataAnnotations.Schema;
using Bravarel.Data.Base;
using Bravarel.Data.Base.Attributes;
using Bravarel.Data.Meta;

namespace Bravarel.Data.Incidents
{
    /// <summary>
    /// A customer's survey answers describing a performance problem: how often and when it happens,
    /// how reproducible it is and where its code and telemetry live.
    /// </summary>
    public class ProblemDescription : IEntityID, ICreateSurvey
    {
        [JsonEncrypt]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public Guid? ID { get; set; }

        [JsonEncrypt]
        public Guid? CustomerID { get; set; }

        [JsonEncrypt]
        public Guid? UserID { get; set; }

        public Frequency? Frequency { get; set; }

        public Periodicity? Periodicity { get; set; }

        public bool? MultipleIssues { get; set; }

        [JsonEncrypt]
        public short? ReproducibilityID { get; set; }

        public string Summary { get; set; }

        public string SourceControlUrl { get; set; }

        public string MainBranch { get; set; }

        public string ApplicationInsightsUrl { get; set; }

        public bool? JumpStartGuideConsent { get; set; }

        public short? DefaultUrgencyID { get; set; }
    }
}
