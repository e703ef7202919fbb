-- Schema of the backend replacement's SQLite database. Dates are yyyy-MM-dd, times HH:mm:ss.
CREATE TABLE categories (id INTEGER PRIMARY KEY, name TEXT NOT NULL);
CREATE TABLE states (id INTEGER PRIMARY KEY, name TEXT NOT NULL);
CREATE TABLE app_versions (version TEXT PRIMARY KEY);
CREATE TABLE notifications (id INTEGER PRIMARY KEY, text TEXT NOT NULL);
CREATE TABLE banners (id INTEGER PRIMARY KEY, title TEXT, image TEXT NOT NULL);

-- login_date is the day the member registered
CREATE TABLE members (
  mid INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT, company_name TEXT, address TEXT, state_id INTEGER, website TEXT, email TEXT,
  phone TEXT NOT NULL UNIQUE, password TEXT, about_us TEXT, image TEXT, otp INTEGER, status TEXT NOT NULL DEFAULT '0',
  login_date TEXT NOT NULL, is_calender INTEGER NOT NULL DEFAULT 1, payment_mode TEXT NOT NULL DEFAULT '0',
  transaction_id TEXT NOT NULL DEFAULT '0', signup_id INTEGER);
CREATE TABLE devices (device_id TEXT PRIMARY KEY, mid INTEGER NOT NULL, loggin_status INTEGER NOT NULL);
CREATE TABLE member_categories (mid INTEGER NOT NULL, category_id INTEGER NOT NULL, qty INTEGER NOT NULL, PRIMARY KEY (mid, category_id));

CREATE TABLE bookings (
  booking_id INTEGER PRIMARY KEY, mid INTEGER NOT NULL, category_id INTEGER NOT NULL, booking_date TEXT NOT NULL,
  booking_time TEXT, qty INTEGER NOT NULL, client_name TEXT, client_address TEXT, shift_description TEXT, shift TEXT,
  description TEXT, status TEXT NOT NULL);
CREATE TABLE stolen_items (id INTEGER PRIMARY KEY, mid INTEGER NOT NULL, name TEXT, description TEXT, sr_no TEXT NOT NULL, product_no TEXT);

-- is_delivered: shown in an open chat; is_read: seen through the notifications; is_deleted: cleared
CREATE TABLE chats (
  id INTEGER PRIMARY KEY, from_id INTEGER NOT NULL, to_id INTEGER NOT NULL, message TEXT, sent_at TEXT NOT NULL,
  is_read INTEGER NOT NULL DEFAULT 0, is_delivered INTEGER NOT NULL DEFAULT 0, is_deleted INTEGER NOT NULL DEFAULT 0);
CREATE TABLE posts (id INTEGER PRIMARY KEY, mid INTEGER NOT NULL, type TEXT NOT NULL, description TEXT, image TEXT, date TEXT NOT NULL, time TEXT NOT NULL);
