/*
 * Packs a battle sync command's routing data into a fixed 29-byte header and reads it back.
 * Senders go through the method-name constructor, which fills the fields and calls
 * SerializeSyncData; receivers call DeSerializeData on incoming bytes. The fields and the
 * headerBytes array are kept in step, and the two setters patch one field in place inside that
 * array. Helpers map the event code back to a SynEventCode name and compare the sender against the
 * local user.
 */
namespace Lambda
{
    [System.Serializable]
    public class BattleSyncCommandSenderHeader
    {
        public byte eventCode;
        public int photonSenderPlayerID;
        public int photonHostPlayerID;
        public int photonViewId;
        public int sendTimeStamp;
        public int sendIndex;
        public long senderUserId;
        /// <summary>
        /// Lives only on the object: it is not written to or read from the 29 header bytes.
        /// </summary>
        public bool isSyncRequest;

        /// <summary>
        /// Stays null until SerializeSyncData or a successful DeSerializeData runs, so the two
        /// setters need one of those to run first.
        /// </summary>
        private byte[] headerBytes;

        public BattleSyncCommandSenderHeader()
        {
            // -1 marks a header with no sender yet; deserializing overwrites it.
            senderUserId = -1;
        }

        /// <summary>
        /// Sets two fields but does not serialize, so headerBytes stays null until
        /// SerializeSyncData is called.
        /// </summary>
        public BattleSyncCommandSenderHeader(byte eventCode, long pSenderUserID)
        {
            this.eventCode = eventCode;
            this.senderUserId = pSenderUserID;
        }

        public BattleSyncCommandSenderHeader(string rpcMethodName, long pSenderUserID, int pPhotonPlayerID
            , int pPhotonHostPlayerID
            , int pPhotonViewID, int pSendIndex)
        {
            BattleSyncCommand.SynEventCode synEventCode = BattleSyncCommand.GetSynEventCode(rpcMethodName);
            // The header stores the event code as a single byte, so the cast keeps only the low 8
            // bits of the enum value.
            byte seventCode = (byte)synEventCode;

            Init(seventCode, pSenderUserID, pPhotonPlayerID, pPhotonHostPlayerID, pPhotonViewID, pSendIndex);
        }

        public bool IsMyCommand()
        {
            // Returns false instead of throwing when no local user is loaded yet.
            if(GameManager.getInstance == null 
                || GameManager.getInstance.user == null 
                || GameManager.getInstance.user.userInfo == null)
            {
                return false;
            }

            return senderUserId == GameManager.getInstance.user.userInfo.userID;
        }

        public void SetSenderUserID(long newUserID)
        {
            senderUserId = newUserID;
            byte[] senderUserBytes = BattleSyncCommand.ConvertLongToByte(senderUserId);
            // Offset 21 is where the 8-byte user ID starts: 1 + 4 + 4 + 4 + 4 + 4. The field and
            // its bytes change together without rebuilding the whole header.
            System.Array.Copy(senderUserBytes, 0, headerBytes, 21, 8);
        }

        public void SetNPCSenderPhotonPlayerID(int npcPhotonSenderPlayerID)
        {
            photonSenderPlayerID = npcPhotonSenderPlayerID;
            byte[] senderPhotonIDByteArray = BattleSyncCommand.ConvertIntToByte(photonSenderPlayerID);
            // Offset 1 is the sender photon ID slot, right after the 1-byte event code.
            System.Array.Copy(senderPhotonIDByteArray, 0, headerBytes, 1, 4);
        }

        public byte[] GetHeaderBytes()
        {
            return headerBytes;
        }

        public static string GetHeaderBytesString(byte[] pHeaderBytes)
        {
            // For example, {3, 0, 1} gives "3;0;1;", and an empty array gives "".
            if (pHeaderBytes == null)
            {
                return string.Empty;
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for(int i = 0; i < pHeaderBytes.Length; ++i)
            {
                sb.Append(pHeaderBytes[i]).Append(";");
            }
            return sb.ToString();
        }

        private void Init(byte eventCode, long pSenderUserID, int pPhotonPlayerID, int pPhotonHostPlayerID, int pPhotonViewID,
            int pSendIndex)
        {
            this.eventCode = eventCode;
            this.photonSenderPlayerID = pPhotonPlayerID;
            this.photonHostPlayerID = pPhotonHostPlayerID;
            this.photonViewId = pPhotonViewID;
            this.sendIndex = pSendIndex;
            // The timestamp is taken when the header is built, not when it is sent.
            sendTimeStamp = BattleMain.timeSinceBattleEclipsedMillSeconds;
            this.senderUserId = pSenderUserID;

            SerializeSyncData();
        }

        public int GetHeaderBytesLength()
        {
            // Must match the offsets used by SerializeSyncData, DeSerializeData and the two
            // setters.
            return 29; //1 + 4 + 4 + 4 + 4 + 4 + 8
        }

        //Header serializes Data.
        public void SerializeSyncData()
        {
            int headerLength = GetHeaderBytesLength();
            // A fresh array is made on every call, so earlier changes to the old array are
            // dropped.
            headerBytes = new byte[headerLength];

            int lastByteOffset = 0;
            System.Array.Copy(new byte[] { eventCode }, 0, headerBytes, lastByteOffset, 1);
            lastByteOffset = lastByteOffset + 1;

            byte[] senderPhotonIDByteArray = BattleSyncCommand.ConvertIntToByte(photonSenderPlayerID);
            System.Array.Copy(senderPhotonIDByteArray, 0, headerBytes, lastByteOffset, 4);
            lastByteOffset = lastByteOffset + 4;

            byte[] hostPhotonIDByteArray = BattleSyncCommand.ConvertIntToByte(photonHostPlayerID);
            System.Array.Copy(hostPhotonIDByteArray, 0, headerBytes, lastByteOffset, 4);
            lastByteOffset = lastByteOffset + 4;


            byte[] photonViewIdByteArray = BattleSyncCommand.ConvertIntToByte(photonViewId);
            System.Array.Copy(photonViewIdByteArray, 0, headerBytes, lastByteOffset, 4);
            lastByteOffset = lastByteOffset + 4;

            byte[] sendIndexByteArray = BattleSyncCommand.ConvertIntToByte(sendIndex);
            System.Array.Copy(sendIndexByteArray, 0, headerBytes, lastByteOffset, 4);
            lastByteOffset = lastByteOffset + 4;

            // Send index is written at offset 13, before the timestamp at 17. DeSerializeData
            // reads in the same order, so both must change together.
            byte[] sendTimeStampByteArray = BattleSyncCommand.ConvertIntToByte(sendTimeStamp);
            System.Array.Copy(sendTimeStampByteArray, 0, headerBytes, lastByteOffset, 4);
            lastByteOffset = lastByteOffset + 4;

            byte[] senderUserIDByteArray = BattleSyncCommand.ConvertLongToByte(senderUserId);
            System.Array.Copy(senderUserIDByteArray, 0, headerBytes, lastByteOffset, 8);
            lastByteOffset = lastByteOffset + 8;
        }

        //Deserialize Data
        public void DeSerializeData(byte[] pHeaderBytes)
        {
            if (pHeaderBytes == null)
            {
                // Null or short input returns with every field left unchanged, so the caller can't
                // tell it failed.
                return;
            }
            if (pHeaderBytes.Length < GetHeaderBytesLength())
            {
                return;
            }

            // The caller's array is kept as is, without a copy, so later setter calls write into
            // that array. Bytes after the first 29 are ignored.
            headerBytes = pHeaderBytes;

            int lastByteOffset = 0;
            eventCode = headerBytes[0];
            lastByteOffset = lastByteOffset + 1;

            byte[] tempInitByte = new byte[4];
            System.Array.Copy(headerBytes, lastByteOffset, tempInitByte, 0, 4);
            photonSenderPlayerID = BattleSyncCommand.ConvertByteToInt(tempInitByte);
            lastByteOffset = lastByteOffset + 4;

            byte[] tempHostInitByte = new byte[4];
            System.Array.Copy(headerBytes, lastByteOffset, tempHostInitByte, 0, 4);
            photonHostPlayerID = BattleSyncCommand.ConvertByteToInt(tempHostInitByte);
            lastByteOffset = lastByteOffset + 4;

            byte[] tempView = new byte[4];
            System.Array.Copy(headerBytes, lastByteOffset, tempView, 0, 4);
            photonViewId = BattleSyncCommand.ConvertByteToInt(tempView);
            lastByteOffset = lastByteOffset + 4;

            byte[] tempSendIndexInitByte = new byte[4];
            System.Array.Copy(headerBytes, lastByteOffset, tempSendIndexInitByte, 0, 4);
            sendIndex = BattleSyncCommand.ConvertByteToInt(tempSendIndexInitByte);
            lastByteOffset = lastByteOffset + 4;

            byte[] tempSendTimeStampInitByte = new byte[4];
            System.Array.Copy(headerBytes, lastByteOffset, tempSendTimeStampInitByte, 0, 4);
            sendTimeStamp = BattleSyncCommand.ConvertByteToInt(tempSendTimeStampInitByte);
            lastByteOffset = lastByteOffset + 4;

            byte[] tempSenderUserIDInitByte = new byte[8];
            System.Array.Copy(headerBytes, lastByteOffset, tempSenderUserIDInitByte, 0, 8);
            senderUserId = BattleSyncCommand.ConvertByteToLong(tempSenderUserIDInitByte);
            lastByteOffset = lastByteOffset + 8;
        }

        public string GetMethodName()
        {
            foreach (var value in System.Enum.GetValues(typeof(BattleSyncCommand.SynEventCode)))
            {
                // An event code with no matching enum member falls through to the "undefine: "
                // text, for example "undefine: 200".
                if((int)value == eventCode)
                {
                    return value.ToString();
                }
            }
            return "undefine: " + eventCode;
        }

        public BattleSyncCommand.SynEventCode GetSyncEventCode()
        {
            foreach (var value in System.Enum.GetValues(typeof(BattleSyncCommand.SynEventCode)))
            {
                if ((int)value == eventCode)
                {
                    // Turns the boxed value into a typed SynEventCode so the caller gets the enum
                    // rather than an object.
                    return (BattleSyncCommand.SynEventCode)System.Enum.ToObject(typeof(BattleSyncCommand.SynEventCode), value);
                }
            }
            // Unknown codes come back as Common, so callers can't tell them apart from a real
            // Common command.
            return BattleSyncCommand.SynEventCode.Common;
        }

        //Util
        public bool IsSelfSendCommmand()
        {
            // Unlike IsMyCommand, this reads the GameManager, user and userInfo chain directly, so
            // all three must be set before calling.
            return senderUserId == GameManager.getInstance.user.userInfo.userID;
        }

    }
}
