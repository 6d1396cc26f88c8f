/*
 * Admin contact contracts whose properties are all nullable. One is a full create shape and the
 * other a status shape holding only ID and StatusID.
 */
using Bravarel.Data.Base;
using Bravarel.Data.Meta;
using System;

namespace Bravarel.Data.Customers
{
    public interface IAdminContactCreate
    {
        public Guid? ID { get; set; }

        public Guid? CustomerID { get; set; }

        public short? HelpID { get; set; }

        public ContactMethod? PreferredContact { get; set; }

        public short? StatusID { get; set; }

        public string Summary { get; set; }
    }

    public interface IContactStatus
    {
        public Guid? ID { get; set; }

        public short? StatusID { get; set; }
    }
}
