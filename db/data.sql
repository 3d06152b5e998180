-- 作业需要的配置与字典行

-- 外部服务的地址指向本机的替身（stubs/）
INSERT INTO ARS_CONFIG(CONFIG_NAME, NODE_NAME, CONFIG_VALUE) VALUES
  ('ARSHuLianHuTongServersConfig', 'IsOpen', '0'),
  ('ARSHuLianHuTongServersConfig', 'HlHtWebServersUrl', 'http://127.0.0.1:8080/stubs/Interop.ashx');

INSERT INTO DICT_SEX(SEX_ID, SEX_NAME, INPUT_CODE) VALUES (1, '男', 'N'), (2, '女', 'N'), (9, '未说明', 'WSM');

INSERT INTO APPOINTMENT_SOURCE(APPOINTMENT_TYPE_ID, APPOINTMENT_TYPE_NAME) VALUES
  (1, '窗口'), (5, '网站'), (10, '诊间'), (15, '电话'), (20, '微信'), (35, '自助机');
