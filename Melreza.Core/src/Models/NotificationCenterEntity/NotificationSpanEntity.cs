/*
 * SQLite row in the NotificationSpanEntity table for one run of text, with its own color string
 * and FontAttributes, linked to a paragraph by ParagraphId.
 */
using SyneRex.CoreShared.Models;
using SQLite;
using System;
using Xamarin.Forms;

namespace Melreza.Core.Models.NotificationCenterEntity
{
    [Table("NotificationSpanEntity")]
    public class NotificationSpanEntity : BaseEntity, IHasPrimaryKey<Guid>
    {
        #region Properties
        [PrimaryKey]
        public Guid Id { get; set; }
        public string Text { get; set; }
        public string TextColor { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public Guid ParagraphId { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Sets only Id, so ParagraphId stays the empty Guid until assigned.
        /// </summary>
        public NotificationSpanEntity()
        {
            Id = Guid.NewGuid();
        }
        #endregion Methods
    }
}
