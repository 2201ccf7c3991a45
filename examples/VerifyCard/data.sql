-- 示例数据：一张管理卡及其持卡人
insert into t_bank values ('02', '农业银行', 1);
insert into t_branch values ('0202', '农行杭州分行', '02', 1);
insert into t_nodetype values ('1', '营业网点', 1);
insert into t_node values ('000101', '101', '西湖支行', '杭州市西湖区', '0202', '1', null, 1);
insert into t_emptype values ('020301', '管理员', '0202', null, 1);
insert into t_employee values ('E001', '1001', '张三', '', 1, '', '', '', '000101', null, '', '020301', 1, '1111');
insert into t_cardtype values ('02', '管理卡');
insert into t_card values ('A0001', '02', 'E001', 1);
