/*
 * States of a JFile transfer state machine. Values run from JF_INIT = 0 up by one in declaration
 * order, so JF_WAIT_STATUPDATE is 22 and READY is 23. Inserting a member shifts every later value,
 * which matters wherever states are stored or exchanged as numbers.
 */
namespace ProLink.Core
{
    public enum JFILE_STATE
    {
        JF_INIT=0,
        JF_IDLE,
        JF_SEND_CMDRQ,
        JF_WAIT_RDYFLAG,
        JF_SEND_ACK,
        JF_RECV_ACK,
        JF_READ_DATABLK,
        JF_READ_NEXTDIR,
        JF_READ_ITEMINFO,
        JF_WRITE_DATABLK,
        JF_ERROR,
        JF_SEND_HOGTS,
        JF_SEND_HOGND,
        JF_SEND_HOGTY,
        JF_SEND_HOGCR,
        JF_SEND_TYPE,
        JF_SEND_CNAME,
        JF_START_SAVE,
        JF_FINISH,
        JF_READ_STATUS,
        JF_RECOVERPREVMSG,
        JF_WRITE_CRC,
        JF_WAIT_STATUPDATE,
        // Steps of the screens' JFile transfer (FileTransferOperation).
        READY,
        SET_DIRECTORY,
        CHECK_ACCESS,
        CHECK_RESPONSE,
        WAIT_R0609,
        WAIT_R0623,
        WAIT_R0635,
        LOOP,
        SEND_CRC,
        ERROR_SIGNAL


    }
}
