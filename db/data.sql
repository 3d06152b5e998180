-- 作业需要的配置与字典行

-- 外部服务的地址指向本机的替身（stubs/）
INSERT INTO ARS_CONFIG(CONFIG_NAME, NODE_NAME, CONFIG_VALUE) VALUES
  ('ARSHuLianHuTongServersConfig', 'IsOpen', '0'),
  ('ARSHuLianHuTongServersConfig', 'HlHtWebServersUrl', 'http://127.0.0.1:8080/stubs/Interop.ashx');

INSERT INTO DICT_SEX(SEX_ID, SEX_NAME, INPUT_CODE) VALUES (1, '男', 'N'), (2, '女', 'N'), (9, '未说明', 'WSM');

INSERT INTO APPOINTMENT_SOURCE(APPOINTMENT_TYPE_ID, APPOINTMENT_TYPE_NAME) VALUES
  (1, '窗口'), (5, '网站'), (10, '诊间'), (15, '电话'), (20, '微信'), (35, '自助机');

INSERT INTO ARS_CONFIG(CONFIG_NAME, NODE_NAME, CONFIG_VALUE) VALUES
  ('AppointmentConfig', 'SMSWebSericeURLForBL', 'http://127.0.0.1:8080/stubs/Sms.ashx'),
  ('SpExecInHospitalInsertAppointmentSMS', 'SPName', 'SP_IN_HOSPITAL_INSERT_APPOINTMENT_SMS'),
  ('ARSHuLianHuTongServersConfig_NEW', 'IsOpen', '0'),
  ('ARSHuLianHuTongServersConfig_NEW', 'HlHtWebServersUrl_NEW', 'http://127.0.0.1:8080/stubs/Interop.ashx'),
  ('DataEffectivenessValidationCheckConfig', 'MaxCount', '2,3,5,3'),
  ('DataEffectivenessValidationCheckConfig', 'DaysSpan', '1,1,7,30'),
  ('AppointmentTimeLimit', 'BlacklistTimeSet', '1,30,3'),
  ('AppointmentTimeLimit', 'AppointmentTimeDayBeforeLimit', '0,1,17:00:00');

INSERT INTO APPOINT_TYPE(AUTO_ID, APPOINT_TYPE_NAME) VALUES (1, '初诊'), (2, '复诊');

INSERT INTO ARS_CONFIG(CONFIG_NAME, NODE_NAME, CONFIG_VALUE) VALUES
  ('AppointmentConfig', 'newHisWebUrlIp', '127.0.0.1:8080'),
  ('AppointmentConfig', 'IsOpenClinicPay', '0');

INSERT INTO ARS_CONFIG(CONFIG_NAME, NODE_NAME, CONFIG_VALUE) VALUES
  ('AppointmentConfig', 'GetPatInfoWebSericeURL', 'http://127.0.0.1:8080/stubs/WeChatPatInfo.ashx'),
  ('AppointmentConfig', 'GetPatCardWebSericeURL', 'http://127.0.0.1:8080/stubs/WeChatPatCard.ashx'),
  ('AppointmentConfig', 'AppRegPayWebSericeURL', 'http://127.0.0.1:8080/stubs/WeChatPay.ashx');

INSERT INTO ARS_CONFIG(CONFIG_NAME, NODE_NAME, CONFIG_VALUE) VALUES
  ('ARSServiceWanDa', 'LoginWebUrl', 'http://127.0.0.1:8080/stubs/jmsyyptlogin.asmx'),
  ('ARSServiceWanDa', 'GuestWebUrl', 'http://127.0.0.1:8080/stubs/jmsyyptguest.asmx'),
  ('ExchangeDateWangYi', 'pushMessageUrl', 'http://127.0.0.1:8080/stubs/PushMessage.ashx');

-- 本院在区域预约平台上的帐户
INSERT INTO ARS_CONFIG(CONFIG_NAME, NODE_NAME, CONFIG_VALUE) VALUES
  ('ARSServiceWanDa', 'loginJgdm', 'H001'),
  ('ARSServiceWanDa', 'loginZhlx', '1'),
  ('ARSServiceWanDa', 'loginZhm', 'ars'),
  ('ARSServiceWanDa', 'loginMm', 'ars');
