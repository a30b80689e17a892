-- Schema of the GARVOZA WCS database for MariaDB 10.11 (server started with --lower-case-table-names=1).
-- MariaDB stands in for the site's SQL Server: tables, columns and types follow the SQL and DataRow reads in the C# code.
-- Loaded by the repo's scripts with the mysql client; it drops and recreates everything, so it can be loaded again.

SET NAMES utf8mb4;

DROP FUNCTION IF EXISTS getdate;
DROP TABLE IF EXISTS T_Warehouse;
DROP TABLE IF EXISTS T_Manage_Task;
DROP TABLE IF EXISTS T_Monitor_Task;
DROP TABLE IF EXISTS ST_CELL;
DROP TABLE IF EXISTS T_Base_Device;
DROP TABLE IF EXISTS T_Base_Device_State;
DROP TABLE IF EXISTS T_Base_IOControlStatus;
DROP TABLE IF EXISTS T_Base_LaneInfo;
DROP TABLE IF EXISTS T_Base_Manage_Task_Index_Auto_Task;
DROP TABLE IF EXISTS T_Base_Route;
DROP TABLE IF EXISTS T_Base_Stock_Station;
DROP TABLE IF EXISTS T_Base_AGV_Gate;
DROP TABLE IF EXISTS T_Base_PLC_Ask;
DROP TABLE IF EXISTS T_ITEMTASKTYPE;
DROP TABLE IF EXISTS T_TASK_LIST;
DROP TABLE IF EXISTS IO_RFID;
DROP TABLE IF EXISTS IO_VISION_DETAIL;

-- SQL Server's getdate(), used by the T_TASK_LIST inserts in GARVOZA.MdsAPI HouseBase.
CREATE FUNCTION getdate() RETURNS DATETIME NOT DETERMINISTIC NO SQL RETURN NOW();

-- The running WMS order (one row): CommonClassLib StaticClass, GARVOZA.DataService, GARVOZA.HaiRouAPI, GARVOZA.MdsAPI HouseBase, GARVOZA.NorraLia, RFIDReaderTC.
CREATE TABLE T_Warehouse (
    F_WarehouseIndex     VARCHAR(100) NULL DEFAULT NULL,
    F_TASK_NO            VARCHAR(100) NULL DEFAULT NULL,
    F_TASK_TYPE          VARCHAR(100) NULL DEFAULT NULL,   -- In / Out / Inventory / Arrange / ''
    F_TASK_STATUS        VARCHAR(100) NULL DEFAULT NULL,   -- FREE / RUN / STOPPING
    F_EQUIP_TYPE         VARCHAR(100) NULL DEFAULT NULL,
    F_EQUIP_LEFT         VARCHAR(100) NULL DEFAULT NULL,   -- written as quoted text of EQUIP_COUNT
    F_IO_WH_SORT_CODE    VARCHAR(100) NULL DEFAULT NULL,
    F_LASTBOX_REACH_FLAG INT          NULL DEFAULT NULL
) DEFAULT CHARSET=utf8mb4;

-- Manage (WMS-level) tasks. Shares only F_ManageTaskKindIndex with T_Monitor_Task (unqualified joins).
CREATE TABLE T_Manage_Task (
    FID                   INT          NULL DEFAULT NULL,
    F_ManageTaskKindIndex INT          NULL DEFAULT NULL,
    FMANAGEID             VARCHAR(100) NULL DEFAULT NULL,
    F_RELATIVECONTORLID   INT          NULL DEFAULT -1,    -- double-fork partner FID; -1 = none (HouseBase inserts omit it and CGeneralFunction builds SQL from it)
    FPALLETBARCODE        VARCHAR(100) NULL DEFAULT NULL,
    FCONTROLTASKTYPE      VARCHAR(20)  NULL DEFAULT NULL,
    FTASKLEVEL            INT          NULL DEFAULT NULL,
    FISRETURN             CHAR(1)      NULL DEFAULT NULL,
    FSTARTWAREHOUSE       VARCHAR(100) NULL DEFAULT NULL,
    FSTARTCELL            VARCHAR(100) NULL DEFAULT NULL,
    FSTARTDEVICE          INT          NULL DEFAULT NULL,
    FENDWAREHOUSE         VARCHAR(100) NULL DEFAULT NULL,
    FENDCELL              VARCHAR(100) NULL DEFAULT NULL,
    FENDDEVICE            INT          NULL DEFAULT NULL,
    FSTATUS               VARCHAR(20)  NULL DEFAULT NULL,
    FIntoStepOK           CHAR(1)      NULL DEFAULT '0',   -- '0' until split into monitor tasks (HouseBase inserts omit it; STOPTASK deletes FIntoStepOK=0)
    FREMARK               VARCHAR(255) NULL DEFAULT NULL,
    FLANEWAY              INT          NULL DEFAULT NULL,
    FSTACK                INT          NULL DEFAULT NULL,
    FUseAwayFork          CHAR(1)      NULL DEFAULT NULL,
    SENDOUT_TYPE          INT          NULL DEFAULT 1,     -- read with Convert.ToInt32; HouseBase inventory/pack inserts omit it
    FStartCol             INT          NULL DEFAULT NULL,
    FStartLayer           INT          NULL DEFAULT NULL,
    FEndCol               INT          NULL DEFAULT NULL,
    FEndLayer             INT          NULL DEFAULT NULL,
    PICKUP_LOCATION       INT          NULL DEFAULT NULL,
    PICKUP_TYPE           INT          NULL DEFAULT NULL,
    IS_PICKUP             INT          NULL DEFAULT NULL,
    IS_OUT                INT          NULL DEFAULT NULL,
    BOX_LABLE             VARCHAR(100) NULL DEFAULT NULL,
    LAST_BOX_REMARK       INT          NULL DEFAULT NULL,  -- ManageTaskService updates "where LAST_BOX_REMARK is null"
    FBEGTIME              DATETIME     NULL DEFAULT NULL,
    BOX_QUANTITY          INT          NULL DEFAULT NULL,
    UNPACK_QUANTITY       INT          NULL DEFAULT NULL,
    FExceptionNO          INT          NULL DEFAULT NULL
) DEFAULT CHARSET=utf8mb4;

-- Monitor (device-level) tasks. Shares only F_ManageTaskKindIndex with T_Manage_Task.
CREATE TABLE T_Monitor_Task (
    F_MonitorIndex        INT          NULL DEFAULT NULL,
    F_ManageTaskIndex     INT          NULL DEFAULT NULL,
    F_ManageTaskKindIndex INT          NULL DEFAULT NULL,
    F_DeviceIndex         INT          NULL DEFAULT NULL,
    F_DeviceCommandIndex  INT          NULL DEFAULT NULL,
    F_RouteID             INT          NULL DEFAULT NULL,
    F_Status              INT          NULL DEFAULT NULL,
    F_NumParam1           INT          NULL DEFAULT NULL,
    F_NumParam2           INT          NULL DEFAULT NULL,
    F_NumParam3           INT          NULL DEFAULT NULL,
    F_NumParam4           INT          NULL DEFAULT NULL,
    F_NumParam5           INT          NULL DEFAULT NULL,
    F_NumParam6           INT          NULL DEFAULT NULL,
    F_TxtParam            VARCHAR(100) NULL DEFAULT NULL,
    F_AheadDetect         VARCHAR(255) NULL DEFAULT NULL,
    F_UseAwayFork         CHAR(1)      NULL DEFAULT NULL,  -- read with Convert.ToChar
    F_Associate           INT          NULL DEFAULT NULL
) DEFAULT CHARSET=utf8mb4;

-- Storage cells.
CREATE TABLE ST_CELL (
    FCELLCODE      VARCHAR(100) NULL DEFAULT NULL,
    FWAREHOUSE     VARCHAR(100) NULL DEFAULT NULL,
    FLaneWay       INT          NULL DEFAULT NULL,
    FStack         INT          NULL DEFAULT NULL,
    F_X            INT          NULL DEFAULT NULL,
    F_Y            INT          NULL DEFAULT NULL,
    F_Z            INT          NULL DEFAULT NULL,
    FDoubleFork    INT          NULL DEFAULT NULL,
    FCELLSTATUS    INT          NULL DEFAULT NULL,
    FPALLETBARCODE VARCHAR(100) NULL DEFAULT NULL
) DEFAULT CHARSET=utf8mb4;

-- Devices: exact types for the direct casts in GARVOZA.DataService BaseDeviceService.AddDeviceInfo.
CREATE TABLE T_Base_Device (
    F_DeviceIndex        INT           NOT NULL PRIMARY KEY,
    F_DeviceKindIndex    INT           NULL DEFAULT NULL,
    F_DeviceName         VARCHAR(100)  NULL DEFAULT NULL,
    F_DeviceVisual       INT           NULL DEFAULT NULL,
    F_AppendBarcode      INT           NULL DEFAULT NULL,
    F_BeDetected         VARCHAR(100)  NULL DEFAULT NULL,
    F_BindingDevice      VARCHAR(100)  NULL DEFAULT NULL,
    F_BindingDeviceOut   VARCHAR(100)  NULL DEFAULT NULL,
    F_CommType           VARCHAR(100)  NULL DEFAULT NULL,
    F_DBW1Address        INT           NULL DEFAULT NULL,
    F_DBWSendLength      INT           NULL DEFAULT NULL,
    F_DBW2Address        INT           NULL DEFAULT NULL,
    F_DBWGetLength       DECIMAL(18,2) NULL DEFAULT NULL,
    F_KeyDevice          CHAR(1)       NULL DEFAULT NULL,
    F_MaxSendCount       INT           NULL DEFAULT NULL,
    F_NeedOptimize       CHAR(1)       NULL DEFAULT NULL,
    F_SendInterval       INT           NULL DEFAULT NULL,
    F_LocalIP            VARCHAR(100)  NULL DEFAULT NULL,
    F_LocalPort          INT           NULL DEFAULT NULL,
    F_RemoteIP           VARCHAR(100)  NULL DEFAULT NULL,
    F_RemotePort         INT           NULL DEFAULT NULL,
    F_OPCProgID          VARCHAR(100)  NULL DEFAULT NULL,
    F_ErrorTaskNo        INT           NULL DEFAULT NULL,
    F_SendOutDetect      VARCHAR(100)  NULL DEFAULT NULL,
    F_OnlyDetectIO       VARCHAR(100)  NULL DEFAULT NULL,
    F_UseCommonDB        CHAR(1)       NULL DEFAULT NULL,
    F_IfCorrelDoubleFork CHAR(1)       NULL DEFAULT NULL,
    F_DoubleForkDetect   CHAR(1)       NULL DEFAULT NULL,
    F_DoubleFork         CHAR(1)       NULL DEFAULT NULL,
    F_SerialPort         INT           NULL DEFAULT NULL,
    F_CommSettings       VARCHAR(100)  NULL DEFAULT NULL,
    F_S7Connection       VARCHAR(100)  NULL DEFAULT NULL,
    F_SplitByte          INT           NULL DEFAULT NULL,
    F_RunState           INT           NULL DEFAULT NULL,
    F_ErrorCount         INT           NULL DEFAULT NULL
) DEFAULT CHARSET=utf8mb4;

-- Device fault catalogue (GARVOZA.DataService BaseDeviceService.AddDeviceErrors).
CREATE TABLE T_Base_Device_State (
    F_ErrorIndex       INT          NULL DEFAULT NULL,
    F_DeviceKindIndex  INT          NULL DEFAULT NULL,
    F_DeviceErrorIndex INT          NULL DEFAULT NULL,
    F_ErrorName        VARCHAR(255) NULL DEFAULT NULL,
    F_ErrorLevel       INT          NULL DEFAULT NULL,
    F_ManageStatus     INT          NULL DEFAULT NULL
) DEFAULT CHARSET=utf8mb4;

-- IO status codes (GARVOZA.DataService IOControlService, read by CGeneralFunction at class load).
CREATE TABLE T_Base_IOControlStatus (
    F_StatusCode VARCHAR(100) NOT NULL PRIMARY KEY,
    F_StatusID   INT          NULL DEFAULT NULL,
    F_Remark     VARCHAR(255) NULL DEFAULT NULL
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE T_Base_LaneInfo (
    F_LaneDeviceIndex INT NULL DEFAULT NULL,
    F_StackIndex      INT NULL DEFAULT NULL
) DEFAULT CHARSET=utf8mb4;

-- One-row counter of manage task numbers (1..9997).
CREATE TABLE T_Base_Manage_Task_Index_Auto_Task (
    F_ManageTaskIndex INT NULL DEFAULT NULL
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE T_Base_Route (
    F_RouteID     INT NULL DEFAULT NULL,
    F_StartDevice INT NULL DEFAULT NULL,
    F_EndDevice   INT NULL DEFAULT NULL
) DEFAULT CHARSET=utf8mb4;

-- Exactly these two columns in this order: HouseBase inserts "values('<type>',0)" without a column list.
CREATE TABLE T_Base_Stock_Station (
    equip_type     VARCHAR(100) NULL DEFAULT NULL,
    change_station INT          NULL DEFAULT NULL
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE T_Base_AGV_Gate (
    F_AGVGateDeviceIndex INT NULL DEFAULT NULL,
    F_Sequence           INT NULL DEFAULT NULL,
    F_UseAwayFork        INT NULL DEFAULT NULL,
    F_IfChannelLeft      INT NULL DEFAULT NULL
) DEFAULT CHARSET=utf8mb4;

-- PLC requests per station; F_HAVE_GOODS is read with a (bool) cast.
CREATE TABLE T_Base_PLC_Ask (
    F_BindingDevice INT          NULL DEFAULT NULL,
    F_AskKind       INT          NULL DEFAULT NULL,
    F_Barcode       VARCHAR(100) NULL DEFAULT NULL,
    F_HAVE_GOODS    BOOLEAN      NULL DEFAULT NULL
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE T_ITEMTASKTYPE (
    FCODE      VARCHAR(100) NULL DEFAULT NULL,
    FINTERCODE VARCHAR(100) NULL DEFAULT NULL
) DEFAULT CHARSET=utf8mb4;

-- WMS orders queued while another order runs (TASK_STATUS Waiting; STOPTASK sets stopped).
CREATE TABLE T_TASK_LIST (
    task_id         INT          NOT NULL AUTO_INCREMENT PRIMARY KEY,
    TASK_NO         VARCHAR(100) NULL DEFAULT NULL,
    METHOD_NAME     VARCHAR(100) NULL DEFAULT NULL,
    XMLIN           TEXT         NULL DEFAULT NULL,
    TASK_STATUS     VARCHAR(100) NULL DEFAULT NULL,
    TASK_START_TIME DATETIME     NULL DEFAULT NULL
) DEFAULT CHARSET=utf8mb4;

-- RFID stations; split_flag is read as text "True"/"False" (bool).
CREATE TABLE IO_RFID (
    STATION_CODE     VARCHAR(100) NULL DEFAULT NULL,
    SOURCE_CELL_CODE VARCHAR(100) NULL DEFAULT NULL,
    HAVE_GOODS       BOOLEAN      NULL DEFAULT NULL,
    split_flag       BOOLEAN      NULL DEFAULT NULL,
    put_flag         BOOLEAN      NULL DEFAULT NULL
) DEFAULT CHARSET=utf8mb4;

-- Vision detail records; the code only empties this table (GARVOZA.MdsAPI START_OUTTASK).
CREATE TABLE IO_VISION_DETAIL (
    ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY
) DEFAULT CHARSET=utf8mb4;

-- ---------------------------------------------------------------- seed rows

-- The warehouse, free (F_TASK_TYPE '' as STOPTASK leaves it; GARVOZA.NorraLia calls ToString() on it).
INSERT INTO T_Warehouse (F_WarehouseIndex, F_TASK_NO, F_TASK_TYPE, F_TASK_STATUS, F_EQUIP_TYPE, F_IO_WH_SORT_CODE)
VALUES ('1', '0', '', 'FREE', NULL, '');

-- Task number counter.
INSERT INTO T_Base_Manage_Task_Index_Auto_Task (F_ManageTaskIndex) VALUES (0);

-- IO status codes read by CGeneralFunction's static fields, in file order.
INSERT INTO T_Base_IOControlStatus (F_StatusCode, F_StatusID, F_Remark) VALUES
('TASKWAIT',               1,  '任务执行前的等待'),
('TASKRUN',                2,  '指定IO委托设备执行任务'),
('TASKALTERROUTEAPPLY',    3,  '请求换路-IWES新任务到达'),
('TASKALTERROUTEREPLY',    4,  'IO响应设备方'),
('TASKDELETE',             5,  '任务作废-未到达设备'),
('TASKSTOPOUTPUT',         6,  '任务作废-已到达设备'),
('TASKUNPACKFINISH',       7,  '拆码垛机已完成'),
('TASKTYPEERROR',          8,  '类型错误，将会转下达手动作业'),
('TASKPACKFINISH',         9,  '整个这组托盘放货完成'),
('TASKCANCEL',             10, '托盘取消作业，将会转下达手动作业'),
('TASKREPEATINPUT',        11, '检测到重复入库'),
('TASKEMPTYOUTPUT',        12, '检测到空库出库'),
('TASKABEND',              13, '任务异常完成'),
('TASKFINISH',             14, '任务正常结束'),
('TASKINPUTRFIDERROR',     15, '入库时读码失败'),
('TASKOUTCONFIRM',         16, '出库确认'),
('TASKCHANGEFORK',         17, '有任务动态改变伸出/缩进双叉'),
('TASKCONTROLREADED',      18, '控制命令已读取'),
('TASKSINGLEFORKRUN',      19, '双工执行单工'),
('STACKREPEATINPUT',       20, '重复入库'),
('STACKEMPTYOUTPUT',       21, '空库出库'),
('STACKREPEATINPUTAWAY',   22, '重复入库（迁出口）'),
('STACKEMPTYOUTPUTAWAY',   23, '空库出库（迁出口）'),
('STACKREPEATINPUTDOUBLE', 24, '重复入库（双工迁出口）'),
('STACKEMPTYOUTPUTDOUBLE', 25, '空库出库（双工迁出口）');

-- Devices the code names by number. Kind 1 = stacker (OPCClientBase's stacker order), 2 = conveyor/station,
-- 28 = shared PLC state block (CGetDeviceState). DB1 order blocks: conveyor 8 bytes, stacker 10 bytes.
-- 11001: stacker/robot; GARVOZA.HaiRouAPI ErrorCountAdd counts failed WMS uploads in F_ErrorCount; DB1 order block at 16.
INSERT INTO T_Base_Device (F_DeviceIndex, F_DeviceKindIndex, F_DeviceName, F_DBW1Address, F_DBWSendLength, F_ErrorCount)
VALUES (11001, 1, '1号堆垛机', 16, 10, 0);
-- 12001: start station of GARVOZA.MdsAPI PACKTASK.
INSERT INTO T_Base_Device (F_DeviceIndex, F_DeviceKindIndex, F_DeviceName) VALUES (12001, 2, '12001站台');
-- 12002: RFID inbound station (IO_RFID STATION_CODE, the reader station's BindingDeviceID).
INSERT INTO T_Base_Device (F_DeviceIndex, F_DeviceKindIndex, F_DeviceName) VALUES (12002, 2, '12002入库RFID站台');
-- 12003: conveyor 1 (GARVOZA.HaiRouAPI PutBoxApply); occupied flag = bit 0 of byte 0 of 65534's state block; DB1 order block at 0.
INSERT INTO T_Base_Device (F_DeviceIndex, F_DeviceKindIndex, F_DeviceName, F_DBW1Address, F_DBWSendLength, F_SplitByte)
VALUES (12003, 2, '输送线1', 0, 8, 0);
-- 12004: conveyor 2 / AGV pick-and-drop station (GARVOZA.HaiRouAPI, GARVOZA.NorraLia, PACKTASK end); bit 0 of byte 1 of 65534's block; DB1 order block at 8.
INSERT INTO T_Base_Device (F_DeviceIndex, F_DeviceKindIndex, F_DeviceName, F_DBW1Address, F_DBWSendLength, F_SplitByte)
VALUES (12004, 2, '输送线2', 8, 8, 1);
-- 12032: outbound platform (GARVOZA.MdsAPI START_OUTTASK, STOPTASK's t_base_plc_ask binding).
INSERT INTO T_Base_Device (F_DeviceIndex, F_DeviceKindIndex, F_DeviceName) VALUES (12032, 2, '12032出库站台');
-- 12046: outbound platform used instead of 12032 for equipment type 05.
INSERT INTO T_Base_Device (F_DeviceIndex, F_DeviceKindIndex, F_DeviceName) VALUES (12046, 2, '12046出库站台');
-- Station requests (F_AskKind 2) of the two outbound platforms: no barcode, no goods.
INSERT INTO T_Base_PLC_Ask (F_BindingDevice, F_AskKind, F_Barcode, F_HAVE_GOODS) VALUES (12032, 2, '', false), (12046, 2, '', false);
-- 65534: PLC state block read by GARVOZA.OPCClient CCommonOPCClient ("DB2,byte0,2"): byte 0 -> 12003, byte 1 -> 12004.
INSERT INTO T_Base_Device (F_DeviceIndex, F_DeviceKindIndex, F_DeviceName, F_DBW2Address, F_DBWGetLength)
VALUES (65534, 28, 'PLC状态块', 0, 2.00);
