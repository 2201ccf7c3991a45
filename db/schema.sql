-- 押运交接系统数据库结构：建立程序读取的全部表和列
-- 创建：sqlite3 <程序目录>/DB_HZ_ABCSMSK.db < db/schema.sql

create table t_bank (c_bankno varchar(2) primary key, c_bankname varchar(50), c_state int);
create table t_branch (c_branchno varchar(4) primary key, c_branchname varchar(50), c_ofbank varchar(2), c_state int);
create table t_nodetype (c_typeno varchar(4) primary key, c_typename varchar(50), c_state int);
create table t_node (c_sysnodeno varchar(12) primary key, c_nodeno varchar(12), c_nodename varchar(50), c_nodeaddress varchar(100),
    c_ofbranch varchar(4), c_type varchar(4), c_ofcorp varchar(12), c_state int);
create table t_line (c_syslineno varchar(12) primary key, c_lineno varchar(12), c_linename varchar(50), c_ofbranch varchar(4), c_state int);
create table t_nodeofline (c_syslineno varchar(12), c_sysnodeno varchar(12));
create table t_posversion (c_verno varchar(20) primary key, c_vername varchar(50), c_ofbank varchar(2), c_state int);
create table t_pos (c_posno varchar(12) primary key, c_verno varchar(20), c_ofnode varchar(12), c_state int);
create table t_empgrade (c_gradeno varchar(4) primary key, c_gradename varchar(50));
create table t_emptype (c_typeno varchar(6) primary key, c_typename varchar(50), c_ofbranch varchar(4), c_ofgrade varchar(4), c_state int);
create table t_employee (c_sysempno varchar(12) primary key, c_empno varchar(12), c_empname varchar(50), c_password varchar(100),
    c_sex bit, c_id varchar(18), c_telephone varchar(20), c_address varchar(100), c_ofnode varchar(12), c_photo image,
    c_memoinfo varchar(255), c_emptype varchar(6), c_state int, c_pressmode varchar(4));
create table t_menu (c_menuid varchar(20) primary key, c_menuname varchar(50));
create table t_rolemenu (c_emptype varchar(6), c_menuid varchar(20));
create table t_cardtype (c_cardtypeno varchar(4) primary key, c_cardtypename varchar(20));
create table t_card (c_cardno varchar(20) primary key, c_cardtype varchar(4), c_ofobject varchar(12), c_state int);
create table t_arttype (c_arttypeno varchar(6) primary key, c_arttypename varchar(50), c_ofbranch varchar(4), c_maxnum int, c_artnolength int);
create table t_article (c_sysartno varchar(20) primary key, c_artno varchar(20), c_arttypeno varchar(6), c_ofnode varchar(12), c_placeno int);
create table t_exchggroup (c_carno varchar(12) primary key, c_addtime datetime, c_groupno varchar(12), c_groupname varchar(50), c_ofbranch varchar(4),
    c_driver varchar(12), c_exchanger1 varchar(12), c_exchanger2 varchar(12), c_guard1 varchar(12), c_guard2 varchar(12),
    c_memoinfo varchar(255), c_state int);
create table t_tactic (c_carno varchar(12), c_syslineno varchar(12), c_date datetime);
create table t_task (c_taskno varchar(12) primary key, c_lineno varchar(12), c_stime datetime, c_etime datetime, c_opertime datetime,
    c_completime datetime, c_memoinfo varchar(255), c_state int);
create table t_taskexchggroup (c_taskno varchar(12) primary key, c_carno varchar(12), c_opertime datetime, c_groupno varchar(12),
    c_groupname varchar(50), c_ofbranch varchar(4), c_driver varchar(12), c_exchanger1 varchar(12), c_exchanger2 varchar(12),
    c_guard1 varchar(12), c_guard2 varchar(12), c_memoinfo varchar(255));
create table t_taskdetail (c_taskno varchar(12), c_sysnodeno varchar(12), c_exchgmode int, c_nodexchger1 varchar(12),
    c_nodexchger2 varchar(12), c_exchgtime datetime, c_state int);
create table t_taskartinfo (c_taskno varchar(12), c_sysnodeno varchar(12), c_exchgmode int, c_sysartno varchar(20), c_bagno varchar(20));
create table t_fingerprint (c_sysempno varchar(12) primary key, c_fpnum int, c_fingerprint image);
