/*
 * An archived notification kept as raw XML, together with the raw XML of its response messages; it
 * has no table attribute or base entity. Each method parses one of the two strings with XmlParser
 * using the expected root element name, then stamps the archive's Id, and for notifications the
 * operator number, onto the result.
 */
using System;
using System.Collections.Generic;
using Melreza.Core.Models.Notification;
using Melreza.Core.Models.Notification.Response;
using Melreza.Core.Service.Xml;

namespace Melreza.Core.Models
{
    public class MovementArchiveEntity
    {
        public Guid Id { get; set; }
        public string User_NumeroOperateur { get; set; }
        public string Xml { get; set; }
        public string MessageList { get; set; }

        /// <summary>
        /// Id and OperateurNumber are overwritten from the archive after parsing, so the archive's
        /// values win over anything read from the XML.
        /// </summary>
        public MovementNotification UnSerializeXmlMovementNotification()
        {
            var notif = XmlParser<MovementNotification>.XmlToObject(Xml, "MovementNotification");
            notif.OperateurNumber = User_NumeroOperateur;
            notif.Id = Id;
            return notif;
        }
        
        public FoodChainNotification UnSerializeFoodChainNotification()
        {
            var notif = XmlParser<FoodChainNotification>.XmlToObject(Xml, "FoodChainNotification");
            notif.OperateurNumber = User_NumeroOperateur;
            notif.Id = Id;
            return notif;
        }

        /// <summary>
        /// Parses MessageList rather than Xml, and links each message to this archive by setting
        /// its NotificationId to Id.
        /// </summary>
        public List<MessageSanitrace> UnSerializeMessage()
        {
            var message = XmlParser<SyneRex.CoreShared.Models.ResponseEntity<MessageSanitrace>>.XmlToObject(MessageList, "ResponseEntity");
            foreach (var ms in message.ObjectList)
            {
                ms.NotificationId = Id;
            }
            return message.ObjectList;
        }
    }
}
