/*
 * SQLite row for one paragraph of a notification, carrying text, a color string and Xamarin.Forms
 * FontAttributes. Its spans sit in an in-memory list.
 */
using SyneRex.CoreShared.Models;
using SQLite;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Melreza.Core.Models.NotificationCenterEntity
{
    public class NotificationParagraphEntity : BaseEntity, IHasPrimaryKey<Guid>
    {
        #region Properties
        [PrimaryKey]
        public Guid Id { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public string TextColor { get; set; }
        public string Text { get; set; }
        [Ignore]
        public List<NotificationSpanEntity> SpanList { get; set; }
        /// <summary>
        /// The constructor leaves Index and NotificationId at their defaults, 0 and the empty Guid.
        /// </summary>
        public int Index { get; set; }
        public Guid NotificationId { get; set; }
        #endregion
        #region Methodes
        public NotificationParagraphEntity()
        {
            Id = Guid.NewGuid();
            // SpanList starts empty, and SQLite never fills it because it is marked Ignore.
            this.SpanList = new List<NotificationSpanEntity>();
        }
        #endregion Methodes
    }
}
