/*
 * Flat client view of a user account. It holds login fields such as user name, normalized forms,
 * confirmation flags and lockout end, along with customer, timezone and role links given both by
 * string id and by navigation. Unvalidated email, phone and text numbers sit beside the current
 * ones, each with its own verification code.
 */
using Bravarel.Client.Model.Customers;
using Bravarel.Client.Model.Meta;
using Bravarel.Client.Model.User.Role;
using System;
using System.Collections.Generic;

namespace Bravarel.Client.Model.User
{
    public class UserIdentity
    {
        public string Id { get; set; }
        public string CustomerID { get; set; }
        public Customer Customer { get; set; }
        public string Name { get; set; }
        public string NormalizedEmail { get; set; }
        public string UserName { get; set; }
        public string NormalizedUserName { get; set; }
        public string Email { get; set; }
        public bool EmailConfirmed { get; set; }
        public string PhoneNumber { get; set; }
        public bool PhoneNumberConfirmed { get; set; }
        public bool TwoFactorEnabled { get; set; }
        /// <summary>
        /// Nullable; null when no lockout end is set.
        /// </summary>
        public DateTimeOffset? LockoutEnd { get; set; }
        public string StripeCustomerId { get; set; }

        /// <summary>
        /// Unvalidated counterparts of Email, PhoneNumber and TextNumber, held in separate
        /// properties.
        /// </summary>
        public string UnvalidatedEmail { get; set; }
        public string UnvalidatedPhoneNumber { get; set; }
        public string UnvalidatedTextNumber { get; set; }
        /// <summary>
        /// One verification code for each channel, matching the three unvalidated values above.
        /// </summary>
        public string EmailVerificationCode { get; set; }
        public string PhoneVerificationCode { get; set; }
        public string TextVerificationCode { get; set; }

        public IList<UserRole> UserRoles { get; set; }
        public string TimezoneID { get; set; }
        public Timezone Timezone { get; set; }
        public string TextNumber { get; set; }

        /// <summary>
        /// These flags are nullable, so null (unset) is distinct from false.
        /// </summary>
        public bool? TextConfirmed { get; set; }
        public bool? EmailAnalysisResults { get; set; }
        public bool? TextAnalysisResults { get; set; }
        /// <summary>
        /// Contact priority and contact times are held as raw strings.
        /// </summary>
        public string ContactPriorityInternal { get; set; }
        public string ContactTimesInternal { get; set; }
        public string ClientIPAddress { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string DeletedByID { get; set; }
        public DateTime? DeletedDate { get; set; }
    }
}
