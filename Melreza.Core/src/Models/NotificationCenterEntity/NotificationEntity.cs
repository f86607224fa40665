/*
 * SQLite row for a notification with its title, send time, targeted version, user type and user.
 * Its paragraphs and response are attached only in memory.
 */
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Models;
using SQLite;
using System;
using System.Collections.Generic;

namespace Melreza.Core.Models.NotificationCenterEntity
{
    public class NotificationEntity : BaseEntity, IHasPrimaryKey<Guid>
    {
        #region Properties
        [PrimaryKey]
        public Guid Id { get; set; }
        public DateTime SentOn { get; set; }
        /// <summary>
        /// Ignored by SQLite and not created by the constructor, so ParagraphList stays null until
        /// assigned.
        /// </summary>
        [Ignore]
        public List<NotificationParagraphEntity> ParagraphList { get; set; }
        [Ignore]
        public NotificationResponseEntity NotificationResponseEntity { get; set; }
        public string PollOption { get; set; }
        public string VersionConcerned { get; set; }
        public Enumerator.UserType UserTypeConcerned { get; set; }
        public string UserConcerned { get; set; }
        public string Title { get; set; }

        #endregion

        #region Methods
        public NotificationEntity()
        {
            Id = Guid.NewGuid();
        }
        #endregion Methods
    }
}
